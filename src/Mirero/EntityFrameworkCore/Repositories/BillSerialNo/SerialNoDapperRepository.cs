/*
 * Keeps per-tenant serial-number counters. Group definitions are looked up by bill type or code in
 * MGF_BillSerial. Each group and YearMoth period has a counter row in MGF_BillSerialEntity.
 * CreateSerialNo creates that row, GetSerialNo reads and row-locks it, and UpNextSerialNo advances
 * Serial inside the database. Every method first stamps the session tenant onto its parameters,
 * throwing when there is none.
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
using Abp.Runtime.Session;
using Abp;
using Saas.SerialNo.Service;
using Mirero.BillSerialNo;
using Abp.Domain.Entities;
using Mirero.Database;

namespace Mirero.EntityFrameworkCore.Repositories.BillSerialNo
{
    public class SerialNoDapperRepository : ISerialNoDapperRepository, ITransientDependency
    {

        protected readonly ISqlExecutor _sqlExecutor;
        public IAbpSession AbpSession { get; set; }

        protected readonly string _serialNoTableName = "MGF_BillSerialEntity";
        protected readonly string _serialGroupTableName = "MGF_BillSerial";

        public SerialNoDapperRepository(ISqlExecutor sqlExecutor)
        {
            _sqlExecutor = sqlExecutor;
            AbpSession = NullAbpSession.Instance;
        }

        /// <summary>
        /// 创建流水号
        /// </summary>
        /// <param name="serialNoEntity"></param>
        /// <returns></returns>
        public IBillSerialSni CreateNodeSerialNo(IBillSerialSni serialNoEntity)
        {
            CreateSerialNo(serialNoEntity);
            // Re-reads the row just inserted by Group and YearMoth, so the returned object carries
            // the database Id that UpNextSerialNo needs. If several rows match, the first returned
            // wins.
            return GetSerialNo(serialNoEntity.Group, serialNoEntity.YearMoth);
        }

        /// <summary>
        /// 创建序列号
        /// </summary>
        /// <param name="serialNoEntity"></param>
        /// <returns></returns>
        public int CreateSerialNo(IBillSerialSni serialNoEntity)
        {
            ((IMustHaveTenant)serialNoEntity).TenantId = GetTenantId();
            var sql = $"INSERT INTO " + _serialNoTableName + " (`Group`, `YearMoth`, `Serial`,`TenantId`) " +
            $"VALUES (@Group, @YearMoth, @Serial, @TenantId)";
            // Returns the executor's result unchanged; the entity's own TenantId was overwritten
            // from the session before binding.
            return _sqlExecutor.Execute(sql, serialNoEntity);
        }

        /// <summary>
        /// 获取某个节点某个时期，最新的流水号
        /// </summary>
        /// <param name="group"></param>
        /// <param name="yearMoth"></param>
        /// <returns></returns>
        public IBillSerialSni GetSerialNo(string group, int yearMoth)
        {
            var parameters = new MgfBillSerialSniEntity
            {
                Group = group,
                YearMoth = yearMoth
            };
            parameters.TenantId = GetTenantId();
            var sql = $"SELECT * FROM {_serialNoTableName} " +
                      $"WHERE `YearMoth` = @YearMoth and `Group` = @Group and `TenantId` = @TenantId " +
                      $"FOR UPDATE";
            // Null when no counter exists yet for that group and period.
            return _sqlExecutor.Query<MgfBillSerialSniEntity>(sql, parameters).FirstOrDefault();
        }

        /// <summary>
        /// 获取采番编码
        /// </summary>
        /// <param name="billType"></param>
        /// <returns></returns>
        public IBillSerial GetSerialNoGroup(string billType)
        {
            var parameters = new MgfBillSerialEntity
            {
                BillType = billType
            };
            parameters.TenantId = GetTenantId();
            var sql = "SELECT * FROM " + _serialGroupTableName + " WHERE `BillType` = @BillType and `TenantId` = @TenantId";
            // Null when the tenant has no group for the bill type.
            return _sqlExecutor.Query<MgfBillSerialEntity>(sql, parameters).FirstOrDefault();
        }

        public IBillSerial GetSerialNoGroupByCode(string code)
        {
            var parameters = new MgfBillSerialEntity
            {
                Code = code
            };
            parameters.TenantId = GetTenantId();
            var sql = "SELECT * FROM " + _serialGroupTableName + " WHERE `Code` = @Code AND `TenantId` = @TenantId";
            return _sqlExecutor.Query<MgfBillSerialEntity>(sql, parameters).FirstOrDefault();
        }

        /// <summary>
        /// 更新流水号的进度
        /// </summary>
        /// <param name="serialNo"></param>
        public void UpNextSerialNo(IBillSerialSni serialNo)
        {
            ((IMustHaveTenant)serialNo).TenantId = GetTenantId();
            var sql = $"UPDATE {_serialNoTableName} " +
                    $"SET `Serial` = `Serial` + 1 " +
                    $"WHERE `Id` = @Id and `TenantId` = @TenantId";
            _sqlExecutor.Execute(sql, serialNo);
        }

        protected virtual int GetTenantId()
        {
            // Null and 0 both throw; any other tenant id is returned.
            if (AbpSession.TenantId is null or 0)
            {
                throw new Exception("获取租户信息异常!请重试.");
            }
            return AbpSession.TenantId.Value;
        }
    }
}
