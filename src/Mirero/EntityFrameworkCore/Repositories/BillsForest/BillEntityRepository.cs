/*
 * Reads bill rows from tables whose names are chosen at run time, such as a bill type or a bill
 * table name, through an ABP Dapper repository. Each method passes the name through CheckTableName
 * before concatenating it into the SQL, because table names can't be bound as parameters. The row
 * id is bound as @Id. AnyAsync reports whether a row exists; the other methods map the first
 * matching row onto an approval or full-bill type and return null when none matches.
 */
using Abp.Dapper.Repositories;
using Abp.Dependency;
using Abp.Runtime.Security;
using Abp.Runtime.Session;
using Dapper;
using Mirero.Framework.BillsForest;
using Saas.BillsForest.Repositories;
using Saas.BillsForest.Share;
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace Mirero.EntityFrameworkCore.Repositories.BillsForest
{
    public class BillEntityRepository : IBillEntityRepository, ITransientDependency
    {
        /// <summary>
        /// SaaSCore数据访问层
        /// </summary>
        protected readonly IDapperRepository<FlowLinkForestEntity, long> _dapperRepository;

        /// <summary>
        /// 当前连接Session
        /// </summary>
        public IAbpSession AbpSession { get; set; }
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="dapperRepository"></param>
        public BillEntityRepository(
            IDapperRepository<FlowLinkForestEntity, long> dapperRepository)
        {
            // Starts as NullAbpSession.Instance so the property is not null before anything
            // assigns a session; the public setter allows replacing it.
            AbpSession = NullAbpSession.Instance;
            _dapperRepository = dapperRepository;            
        }

        /// <summary>
        /// 校验表名，只允许字母、数字、下划线和点
        /// </summary>
        /// <param name="tableName">表名</param>
        /// <returns></returns>
        private static string CheckTableName(string tableName)
        {
            // Only letters, digits, underscore and dot pass, e.g. "dbo.Bill_01" is accepted while
            // "Bill;x", a name with spaces or backticks, an empty string and null all throw
            // ArgumentException.
            if (tableName == null || !Regex.IsMatch(tableName, @"^[A-Za-z0-9_.]+$"))
            {
                throw new ArgumentException("Invalid table name.", nameof(tableName));
            }
            return tableName;
        }

        public virtual async Task<bool> AnyAsync(string billId, string billType)
        {
            // billType is used directly as the table name, so each bill type must be a table with
            // an Id column.
            string sql = "SELECT Id FROM " + CheckTableName(billType) + " WHERE Id = @Id";
            var result = await _dapperRepository.QueryAsync<AnyEntity>(sql, new { Id = billId });
            // True for one or more matching rows, false for none.
            if (result.Any())
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public virtual async Task<IBillApproved> GetApproveStatusAsync(string billTableName, string fSourceId)
        {
            // SELECT * lets Dapper fill whichever BillApproved properties have a same-named
            // column; other columns are ignored.
            string sql = "SELECT * FROM " + CheckTableName(billTableName) + " WHERE Id = @Id";
            var obj = await _dapperRepository.QueryAsync<BillApproved>(sql, new { Id = fSourceId });
            return obj.FirstOrDefault();
        }

        public virtual async Task<BillFullApproveWithBillNo> GetBillFullAsync(string billTableName, string fSourceId)
        {
            // Same query as GetApproveStatusAsync, mapped onto the fuller
            // BillFullApproveWithBillNo type.
            string sql = "SELECT * FROM " + CheckTableName(billTableName) + " WHERE Id = @Id";
            var obj = await _dapperRepository.QueryAsync<BillFullApproveWithBillNo>(sql, new { Id = fSourceId });
            return obj.FirstOrDefault();
        }

        /// <summary>
        /// 获取单据明细
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="billTableName">单据表名</param>
        /// <param name="fSourceId">单据Id</param>
        /// <returns></returns>
        public virtual async Task<T> GetBillFullAsync<T>(string billTableName, string fSourceId) where T : BillFullApproveWithBillNo
        {
            // Lets callers ask for a subtype of BillFullApproveWithBillNo so extra columns of a
            // specific bill table are mapped too; otherwise identical to the non-generic overload.
            string sql = "SELECT * FROM " + CheckTableName(billTableName) + " WHERE Id = @Id";
            var obj = await _dapperRepository.QueryAsync<T>(sql, new { Id = fSourceId });
            return obj.FirstOrDefault();
        }
    }

    /// <summary>
    /// Single-column row shape for AnyAsync's SELECT Id; Id is a string to match the string bill
    /// ids used as the parameter.
    /// </summary>
    public class AnyEntity
    {
        public string Id { get; set; }
    }
}
