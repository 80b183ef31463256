/*
 * Writes and removes bill-push link rows for the current session's tenant. The rows live in the
 * link table named by a source bill type plus "_R". Both methods confirm that table exists through
 * CheckHasTableName before splicing its name into SQL. Both also read TenantId, which throws when
 * the session has no tenant.
 */
using System.Linq.Expressions;
using Microsoft.EntityFrameworkCore;
using System.Linq;
using Saas.BillsForest.Share;
using Abp.Domain.Repositories;
using Saas.BillsForest.Repositories;
using Abp.Dapper.Repositories;
using Abp.Dependency;
using System.Transactions;
using Saas.BillPushed.Service.Repositories;
using Mirero.Framework.BillsForest;
using Saas.BillPushed.Domain;
using Dapper;
using Abp.Runtime.Session;
using Abp;
using Saas.BillPushed.Service;
using Abp.Domain.Entities;

namespace Mirero.EntityFrameworkCore.Repositories.BillPushed
{
    public class PushTargetDapperRepository : IPushTargetDapperRepository, ITransientDependency
    {

        protected readonly IDapperRepository<FlowLinkForestEntity, long> _dapperRepository;

        protected int TenantId
        {
            get
            {
                return GetTenantId();
            }
        }

        /// <summary>
        /// Starts as NullAbpSession, whose TenantId is null, so a real session must be injected for
        /// either method to run.
        /// </summary>
        public IAbpSession AbpSession { get; set; }

        private readonly string _sourceTable_end = "_R";

        public PushTargetDapperRepository(IDapperRepository<FlowLinkForestEntity, long> dapperRepository)
        {
            _dapperRepository = dapperRepository;
            AbpSession = NullAbpSession.Instance;
        }


        /// <summary>
        /// 移除单据下推链操作.
        /// </summary>
        /// <param name="sourceType">源单据类型.</param>
        /// <param name="id">目标单据Id.</param>
        /// <returns></returns>
        public virtual async Task RemoveLinkDownAsync(string sourceType, int id)
        {
            var tablename = sourceType.Trim() + _sourceTable_end;
            CheckHasTableName(tablename);
            // Deletes every link in this table that points at the target id, whatever its
            // SourceId, so all of that target's source links in the tenant go at once.
            var sql = "DELETE FROM `" + tablename + "` WHERE `TargetId`= @TargetId AND TenantId = @TenantId";
            await _dapperRepository.ExecuteAsync(sql, new { TenantId, TargetId = id });
        }

        public async Task<ILinkDown> SaveLinkDownAsync(string sourceType, ILinkDown linkDown)
        {
            var tablename = sourceType.Trim() + _sourceTable_end;
            CheckHasTableName(tablename);
            ((IMustHaveTenant)linkDown).TenantId = TenantId;
            // linkDown has already had the session tenant stamped on it, and it must implement
            // IMustHaveTenant or the cast throws. Dapper binds each @name to the property of that
            // name, and the same instance is returned.
            var sql = "INSERT INTO " + tablename + " (`SourceId`, `TargetName`, `TargetTitle`,`TargetTableName`,`TargetId`,`TenantId`) " +
            "VALUES (@SourceId, @TargetName, @TargetTitle, @TargetTableName, @TargetId, @TenantId)";
            await _dapperRepository.ExecuteAsync(sql, linkDown);
            return linkDown;
        }

        protected virtual void CheckHasTableName(string tableName)
        {
            var sql = "SELECT * FROM information_schema.TABLES WHERE TABLE_SCHEMA = database() AND TABLE_NAME = @TableName;";
            var lst = _dapperRepository.Query<object>(sql, new { TableName = tableName });
            // Any result other than exactly one matching table in the current schema throws.
            if (lst.Count() != 1)
            {
                throw new Exception("数据表异常,不允许操作,请重试!");
            }
        }

        protected virtual int GetTenantId()
        {
            if (AbpSession.TenantId is null or 0)
            {
                throw new Exception("无法获取用户租户信息!");
            }
            return AbpSession.TenantId.Value;
        }
    }
}
