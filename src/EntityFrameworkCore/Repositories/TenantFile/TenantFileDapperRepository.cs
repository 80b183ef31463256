/*
 * Reports how many bytes of attachments the current tenant uses by summing FileSize over
 * GV_BillRelatinFile. The tenant comes from the current unit of work. GetTenantFilesUseSizeAsync
 * chooses the WHERE clause from that tenant id and maps the single result row onto
 * FileSizeSummary.
 */
using Abp.Dapper.Repositories;
using Abp.Dependency;
using Abp.Domain.Uow;
using Dapper;
using DapperExtensions;
using Mirero.BillFiles;
using Mirero.Saas.TenantFile;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace EntityFrameworkCore.Repositories.TenantFile
{
    public class TenantFileDapperRepository : ITenantFileDapperRepository, ITransientDependency
    {
        /// <summary>
        /// Source of the tenant id that decides which rows are summed; its Current unit of work
        /// must be active.
        /// </summary>
        private readonly IUnitOfWorkManager _unitOfWorkManager;

        /// <summary>
        /// SaaSCore数据访问层
        /// </summary>
        protected readonly IDapperRepository<BillRelationFileEntity, long> _dapperRepository;

        /// <summary>
        /// 租户附件统计SQL
        /// </summary>
        protected const string sql_tenant_file_sum_size = @"SELECT SUM(FileSize) AS TotalFileSize FROM GV_BillRelatinFile";

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="unitOfWorkManager"></param>
        public TenantFileDapperRepository(
            IUnitOfWorkManager unitOfWorkManager,
            IDapperRepository<BillRelationFileEntity, long> dapperRepository)
        {
            _unitOfWorkManager = unitOfWorkManager;
            _dapperRepository = dapperRepository;
        }

        /// <summary>
        /// 根据租户编号获取附件已使用大小
        /// </summary>
        /// <returns></returns>
        public virtual async Task<long> GetTenantFilesUseSizeAsync()
        {
            string sql = sql_tenant_file_sum_size;
            // With a tenant id, only that tenant's rows count, e.g. tenant 5 gives "... WHERE
            // TenantId = 5"; in the host context (null), only rows whose TenantId is NULL are
            // summed.
            if (_unitOfWorkManager.Current.GetTenantId() != null)
            {
                sql = $"{sql_tenant_file_sum_size} WHERE TenantId = {_unitOfWorkManager.Current.GetTenantId()}";
            }
            else
            {
                sql = $"SELECT SUM(FileSize) AS TotalFileSize FROM GV_BillRelatinFile WHERE TenantId IS NULL";
            }
            // The executed query is a single SUM, so it returns one row.
            var obj = await _dapperRepository.QueryAsync<FileSizeSummary>(sql);
            return obj.FirstOrDefault().TotalFileSize;
        }

        /// <summary>
        /// Row shape for the SUM query; the property name matches the TotalFileSize column alias,
        /// which is how Dapper maps the value.
        /// </summary>
        public class FileSizeSummary
        {
            public long TotalFileSize { get; set; }
        }
    }
}
