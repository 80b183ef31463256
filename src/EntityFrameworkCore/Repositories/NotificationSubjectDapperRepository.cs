/*
 * Reads notification subject rows (configuration templates) through a DapperBaseSelect base. The
 * table name is resolved from the NotificationSubject type. Each read runs in the host context:
 * the current unit of work's tenant id is set to null inside a using block, and ABP restores the
 * previous tenant id when the block is disposed. Results therefore come from the host rather than
 * from the caller's tenant. GetNotificationSubjectByBillTypeAsync adds a lookup by
 * BusinessBillNumber under the same scope.
 */
using Abp.Dapper.Repositories;
using Abp.Dependency;
using Abp.Domain.Uow;
using Mirero.Saas.Core.Share;
using Saas.Dapper.Repositories;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace EntityFrameworkCore.Repositories
{
    /// <summary>
    /// 配置模版表数据库映射类
    /// </summary>
    public class NotificationSubjectDapperRepository : DapperBaseSelect<NotificationSubject, int>, INotificationSubjectDapperRepository, ITransientDependency
    {
        /// <summary>
        /// Each read overrides the tenant of this manager's Current unit of work, so a unit of work
        /// must be active when these methods run.
        /// </summary>
        private readonly IUnitOfWorkManager _unitOfWorkManager;
        /// <summary>
        /// Resolved from the entity type by the base's GetEntityTableName, not written out here.
        /// </summary>
        public override string DbCurrent => GetEntityTableName(typeof(NotificationSubject));

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="dapperRepository"></param>
        public NotificationSubjectDapperRepository(IDapperRepository<NotificationSubject, int> dapperRepository, IUnitOfWorkManager unitOfWorkManager)
            : base(dapperRepository) {
            _unitOfWorkManager = unitOfWorkManager;
        }
        /// <summary>
        /// 获取全部
        /// </summary>
        /// <returns></returns>
        public override async Task<IEnumerable<NotificationSubject>> GetAllAsync()
        {
            // The null tenant applies only inside this block, and the awaited base query finishes
            // before the block is disposed.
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
        public override async Task<IEnumerable<NotificationSubject>> GetAllAsync(System.Linq.Expressions.Expression<Func<NotificationSubject, bool>> predicate)
        {
            // Same host scope as the parameterless overload; the predicate is passed to the base
            // unchanged.
            using (_unitOfWorkManager.Current.SetTenantId(null))
            {
                return await base.GetAllAsync(predicate);
            }
        }
        /// <summary>
        /// 根据主键获取
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public override async Task<NotificationSubject> GetAsync(int id)
        {
            // Same host scope, so a key that belongs to a tenant row is still looked up as host.
            using (_unitOfWorkManager.Current.SetTenantId(null))
            {
                return await base.GetAsync(id);
            }
        }

        #region 自定义方法
        public async Task<List<NotificationSubject>> GetNotificationSubjectByBillTypeAsync(string billType)
        {
            using (_unitOfWorkManager.Current.SetTenantId(null))
            {
                // Queries the injected repository directly rather than an overridden base method,
                // so it sets its own host scope. It matches BusinessBillNumber equal to billType
                // and returns an empty list when nothing matches.
                return (await _dapperRepository.GetAllAsync(u => u.BusinessBillNumber == billType)).ToList();
            }
        }
        #endregion

    }
}
