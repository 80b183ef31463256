/*
 * Reads bill-push link rows and the bills they connect, for the current session's tenant. Link
 * rows live in one table per bill type, named by the type plus "_R". Each query method first
 * passes every table name it splices into SQL through CheckHasTableName. It then reads TenantId,
 * which throws when the session has no tenant. All other values go in as Dapper parameters, and
 * the SQL uses MySQL backquotes and database().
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

namespace Mirero.EntityFrameworkCore.Repositories.BillPushed
{
    public class LinkDownDapperRepository : ILinkDownDapperRepository, ITransientDependency
    {
        protected readonly IDapperRepository<FlowLinkForestEntity, long> _dapperRepository;



        /// <summary>
        /// Calls GetTenantId on every access, so each query binds the tenant current at that moment
        /// and throws rather than returning 0.
        /// </summary>
        protected int TenantId
        {
            get
            {
                return GetTenantId();
            }
        }

        /// <summary>
        /// Set to NullAbpSession in the constructor, whose TenantId is null, so every tenant-scoped
        /// call throws until a real session is injected.
        /// </summary>
        public IAbpSession AbpSession { get; set; }

        protected readonly string _pushTargetTableName = "MGF_PushTarget";
        private readonly string _sourceTable_end = "_R";

        public LinkDownDapperRepository(IDapperRepository<FlowLinkForestEntity, long> dapperRepository) 
        {
            AbpSession = NullAbpSession.Instance;
            _dapperRepository = dapperRepository;
        }

        /// <summary>
        /// 获取所有下推链关系
        /// </summary>
        /// <param name="billType">源类型.</param>
        /// <param name="sourceId"></param>
        /// <returns></returns>
        public async Task<List<ILinkDown>> GetAllLinkDwonAsync(string billType, int sourceId)
        {
            // Only billType is trimmed; for example " Order " gives the link table "Order_R".
            var tablename = billType.Trim() + _sourceTable_end;
            CheckHasTableName(tablename);
            // Rows match on source bill and tenant only, so links to every target type come back,
            // mapped to LinkDownBase and returned as ILinkDown.
            var sql = "Select * FROM `" + tablename + "` WHERE `SourceId` = @SourceId AND `TenantId` = @TenantId";
            var lst = await _dapperRepository.QueryAsync<LinkDownBase>(sql, new { SourceId = sourceId, TenantId });
            return lst.ToList<ILinkDown>();
        }

        public async Task<List<LinkDownBase>> GetAllLinkDwonAsync(string upBillType, int sourceId , string dwonBillType)
        {
            var tablename = upBillType.Trim() + _sourceTable_end;
            CheckHasTableName(tablename);
            // dwonBillType serves as both the joined bill table and the TargetTableName filter, so
            // it is checked exactly as given.
            CheckHasTableName(dwonBillType);
            // The LEFT JOINs keep a link row even when its target bill or title row is missing,
            // leaving TargetBillNo or TargetTitle null.
            var sql = $"\r\nSelect \r\ntr.SourceId SourceId\r\n" +
                    $",tr.TargetId TargetId\r\n" +
                    $",tr.TargetName TargetName\r\n" +
                    $",t.BillNo TargetBillNo\r\n" +
                    $",mb.BillTitle TargetTitle\r\nFROM `{tablename}` tr\r\nLEFT JOIN `{dwonBillType}` t ON t.Id = tr.TargetId\r\nLEFT JOIN MGF_BillTableInfo mb ON BillType = @TargetTableName\r\nWHERE tr.SourceId = @SourceId AND tr.TargetTableName = @TargetTableName AND tr.TenantId = @TenantId";
            var lst = await _dapperRepository.QueryAsync<LinkDownBase>(sql, new { SourceId = sourceId , TargetTableName = dwonBillType , TenantId });
            return lst.ToList();
        }

        public async Task<List<LinkUpBase>> GetAllLinkUpAsync(string upBillType, string dwonBillType, int targetId)
        {
            var tablename = upBillType.Trim() + _sourceTable_end;
            // The link table belongs to the source type here. Rows whose TargetId is the given
            // target and whose TargetTableName is dwonBillType name the source bills pushed down
            // to it.
            CheckHasTableName(tablename);
            CheckHasTableName(upBillType);
            var sql = $"\r\nSELECT \r\ntr.SourceId SourceId\r\n" +
                    $",t.BillNo SourceBillNo\r\n" +
                    $",mb.BillName SourceName\r\n" +
                    $",mb.BillTitle SourceTitle \r\n" +
                    $"FROM `{tablename}` tr\r\n" +
                    $"LEFT JOIN `{upBillType}` t ON t.Id = tr.SourceId\r\n" +
                    $"LEFT JOIN MGF_BillTableInfo mb ON BillType = @BillType\r\n" +
                    $"WHERE tr.TargetId = @TargetId AND tr.TargetTableName = @TargetTableName AND tr.TenantId = @TenantId";
            var lst = await _dapperRepository.QueryAsync<LinkUpBase>(sql, new { TargetId = targetId, TargetTableName = dwonBillType, TenantId, BillType = upBillType });
            return lst.ToList();
        }

        protected virtual void CheckHasTableName(string tableName)
        {
            // Counts tables of that exact name in the connection's current schema. Any count but
            // one throws before the caller's SQL runs, and the check is synchronous even in async
            // methods.
            var sql = "SELECT * FROM information_schema.TABLES WHERE TABLE_SCHEMA = database() AND TABLE_NAME = @TableName;";
            var lst = _dapperRepository.Query<object>(sql, new { TableName = tableName });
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

        /// <summary>
        /// 获取源业务单据的状态
        /// </summary>
        /// <param name="billTableName"></param>
        /// <param name="fSourceId"></param>
        /// <returns></returns>
        public virtual async Task<IBillApproved> GetSourceApproveStatusAsync(string billTableName,int fSourceId)
        {
            // billTableName is used as passed, with no trim or "_R" suffix, since this reads the
            // bill itself. The result is null when the tenant has no bill with that Id.
            CheckHasTableName(billTableName);
            var sql = "Select * FROM `" + billTableName + "` WHERE `Id` = @SourceId AND `TenantId` = @TenantId";
            var lst = await _dapperRepository.QueryAsync<BillApproved>(sql, new { SourceId = fSourceId, TenantId });
            return lst.FirstOrDefault();
        }
    }
}
