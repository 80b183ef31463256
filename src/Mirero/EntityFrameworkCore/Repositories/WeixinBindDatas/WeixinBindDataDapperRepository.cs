/*
 * Reads WeixinBindData rows from the MGF_WeixinBindData table through a DapperBaseSelect base. The
 * three read methods are overridden so that each runs in the host context. Each override sets the
 * current unit of work's tenant id to null around the base call, and ABP restores the previous
 * value when the using block is disposed. No queries are added beyond these wrappers.
 */
using System;
using DapperExtensions.Mapper;
using Mirero.Framework.WeixinBindDatas;
using Mirero.Framework.WeixinBindDatas.Repositories;
using Saas.Dapper.Repositories;
using Abp.Dapper.Repositories;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Abp.Dependency;
using Abp.Domain.Uow;

namespace Mirero.EntityFrameworkCore.Repositories.WeixinBindDatas
{
    public class WeixinBindDataDapperRepository : DapperBaseSelect<WeixinBindData, int>, IWeixinBindDataDapperRepository, ITransientDependency
    {
        /// <summary>
        /// Provides the Current unit of work whose tenant id each read overrides; a unit of work
        /// must be active.
        /// </summary>
        private readonly IUnitOfWorkManager _unitOfWorkManager;
        /// <summary>
        /// Fixed table name given to the base through the DbCurrent override, instead of being read
        /// from an attribute.
        /// </summary>
        public override string DbCurrent => "MGF_WeixinBindData";

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="dapperRepository"></param>
        public WeixinBindDataDapperRepository(IDapperRepository<WeixinBindData, int> dapperRepository, IUnitOfWorkManager unitOfWorkManager)
            : base(dapperRepository)
        {
            _unitOfWorkManager = unitOfWorkManager;
        }

        /// <summary>
        /// 获取全部
        /// </summary>
        /// <returns></returns>
        public override async Task<IEnumerable<WeixinBindData>> GetAllAsync()
        {
            // The base query is awaited inside the block, so it runs entirely with the null
            // tenant.
            using (_unitOfWorkManager.Current.SetTenantId(null))
            {
                return await base.GetAllAsync();
            }
        }
        /// <summary>
        /// 根据条件获取
        /// </summary>
        /// <param name="predicate"></param>
        /// <returns></returns>
        public override async Task<IEnumerable<WeixinBindData>> GetAllAsync(System.Linq.Expressions.Expression<Func<WeixinBindData, bool>> predicate)
        {
            // The predicate is passed to the base unchanged, and the null tenant covers the whole
            // call.
            using (_unitOfWorkManager.Current.SetTenantId(null))
            {
                return (await base.GetAllAsync(predicate));
            }
        }
        /// <summary>
        /// 根据主键获取
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public override async Task<WeixinBindData> GetAsync(int id)
        {
            // The key lookup is also made as host, whatever tenant the caller is in.
            using (_unitOfWorkManager.Current.SetTenantId(null))
            {
                return await base.GetAsync(id);
            }
        }
    }
}
