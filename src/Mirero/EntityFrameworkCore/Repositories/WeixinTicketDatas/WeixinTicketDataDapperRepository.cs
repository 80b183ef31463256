/*
 * Reads WeixinTicketData rows from the MGF_WeixinTicketData table through a DapperBaseSelect base.
 * The three read methods are overridden so that each runs in the host context. Each override sets
 * the current unit of work's tenant id to null around the base call, and ABP restores it when the
 * using block is disposed. It mirrors the bind-data repository except that the predicate overload
 * materialises its results.
 */
using Abp.Dapper.Repositories;
using Abp.Dependency;
using Abp.Domain.Uow;
using Mirero.Framework.WeixinTicketDatas;
using Mirero.Framework.WeixinTicketDatas.Repositories;
using Saas.Dapper.Repositories;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Mirero.EntityFrameworkCore.Repositories.WeixinTicketDatas
{
    public class WeixinTicketDataDapperRepository : DapperBaseSelect<WeixinTicketData, int>, IWeixinTicketDataDapperRepository, ITransientDependency
    {
        /// <summary>
        /// Provides the Current unit of work whose tenant id each read overrides; a unit of work
        /// must be active.
        /// </summary>
        private readonly IUnitOfWorkManager _unitOfWorkManager;
        /// <summary>
        /// Fixed table name given to the base through the DbCurrent override.
        /// </summary>
        public override string DbCurrent => "MGF_WeixinTicketData";

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="dapperRepository"></param>
        public WeixinTicketDataDapperRepository(IDapperRepository<WeixinTicketData, int> dapperRepository, IUnitOfWorkManager unitOfWorkManager)
            : base(dapperRepository)
        {
            _unitOfWorkManager = unitOfWorkManager;
        }


        /// <summary>
        /// 获取全部
        /// </summary>
        /// <returns></returns>
        public override async Task<IEnumerable<WeixinTicketData>> GetAllAsync()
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
        public override async Task<IEnumerable<WeixinTicketData>> GetAllAsync(System.Linq.Expressions.Expression<Func<WeixinTicketData, bool>> predicate)
        {
            using (_unitOfWorkManager.Current.SetTenantId(null))
            {
                // The results are copied into a List before returning, and callers still receive
                // them as IEnumerable.
                return (await base.GetAllAsync(predicate)).ToList();
            }
        }
        /// <summary>
        /// 根据主键获取
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public override async Task<WeixinTicketData> GetAsync(int id)
        {
            // The key lookup is made as host, whatever tenant the caller is in.
            using (_unitOfWorkManager.Current.SetTenantId(null))
            {
                return await base.GetAsync(id);
            }
        }
    }
}
