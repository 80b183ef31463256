/*
 * Stores bill numbering rules and per-group, per-period serial counters through ISqlExecutor,
 * using backtick-quoted SQL that filters every query by tenant. The methods fit a sequence.
 * GetNoGenerateGroupAsync reads the rule for a bill type. GetSerialNumberAsync reads the counter
 * row for a group and period with FOR UPDATE, so inside a transaction the row stays locked until
 * it ends. When that row is missing, InitSerialAsync inserts it and reads it back.
 * UpNextSerialNumberAsync then adds one to Serial by row Id. Both table names are virtual
 * properties, so a subclass can point the same SQL at other tables.
 */
using Abp.Dependency;
using Mirero.BillSerialNo;
using Mirero.Database;
using Saas.SerialNo.Service.Repositories;
using Saas.SerialNo.Service;
using System;
using System.Linq;
using System.Threading.Tasks;
using DapperExtensions;

namespace EntityFrameworkCore.Repositories.BillSerialNo
{
    public class SerialNoRepository: ISerialNoRepository, ITransientDependency
    {
        protected readonly ISqlExecutor _sqlExecutor;

        /// <summary>
        /// Table holding one numbering rule per bill type and tenant; only GetNoGenerateGroupAsync
        /// reads it.
        /// </summary>
        protected  virtual string SerialTableName 
        { 
            get
            {
                return "MGF_BillSerial";
            }
        }
        /// <summary>
        /// Table holding the serial counters; every method except GetNoGenerateGroupAsync uses it.
        /// </summary>
        protected virtual string SerialNoCountTableName
        {
            get
            {
                return "MGF_BillSerialEntity";
            }
        }

        /// <param name="sqlExecutor"></param>
        public SerialNoRepository(ISqlExecutor sqlExecutor)
        {
            _sqlExecutor = sqlExecutor;
        }

        /// <summary>
        /// 根据单据类型获取编号规则
        /// </summary>
        /// <param name="billType"></param>
        /// <returns></returns>
        public virtual async Task<IBillSerial> GetNoGenerateGroupAsync(string billType, int tenantId)
        {
            // The table name is concatenated into the text because identifiers can't be bound as
            // parameters; bill type and tenant are bound as parameters.
            string sql = "SELECT * FROM `" + this.SerialTableName + "` WHERE `BillType` = @BillType and `TenantId` = @TenantId";
            var value = await _sqlExecutor.QueryAsync<MgfBillSerialEntity>(sql, new { BillType = billType , TenantId = tenantId });
            // Null when no rule exists for this bill type and tenant; if several match, the first
            // returned row wins.
            return value.FirstOrDefault();
        }

        public virtual async Task<IBillSerialSni> GetSerialNumberAsync(string group, int serialNumber, int tenantId)
        {
            // serialNumber is matched against the YearMoth column, so it names the period, not a
            // count. FOR UPDATE stops a second caller from reading the same Serial before the
            // first has incremented it, but only while both run inside transactions.
            string sql = "SELECT * FROM `"+ this.SerialNoCountTableName + "` " +
                "WHERE `YearMoth` = @YearMoth and `Group` = @Group and `TenantId` = @TenantId " +
                "FOR UPDATE";
            var value = await _sqlExecutor.QueryAsync<MgfBillSerialSniEntity>(sql, new { YearMoth = serialNumber, Group = group, TenantId = tenantId });
            return value.FirstOrDefault();
        }

        public virtual async Task<IBillSerialSni> InitSerialAsync(IBillSerialSni mgBillSerialEntities, int tenantId)
        {
            // Inserts first and then re-reads, because the insert does not supply Id and
            // UpNextSerialNumberAsync needs the row's Id; the re-read also locks the new row.
            await CreateSerialNumber(mgBillSerialEntities, tenantId);
            return await GetSerialNumberAsync(mgBillSerialEntities.Group, mgBillSerialEntities.YearMoth, tenantId);
        }

        public virtual async Task CreateSerialNumber(IBillSerialSni serial, int tenantId)
        {
            string executeString = "INSERT INTO `" + this.SerialNoCountTableName + "` " +
                "(`Group`, `YearMoth`, `Serial`,`TenantId`) " +
                "VALUES (@Group, @YearMoth, @Serial, @TenantId)";
            // Serial is stored as the caller gives it, so the caller chooses the starting value.
            await _sqlExecutor.ExecuteAsync(executeString, new { Group = serial.Group, YearMoth = serial.YearMoth, Serial = serial.Serial, TenantId = tenantId });
        }

        public virtual async Task UpNextSerialNumberAsync(int id, int tenantId)
        {
            // The increment is done in SQL rather than from the value read earlier, e.g. a stored
            // Serial of 41 becomes 42.
            string executeString = "UPDATE `" + this.SerialNoCountTableName + "` " +
                    "SET `Serial` = `Serial` + 1 " +
                    "WHERE `Id` = @Id and `TenantId` = @TenantId";
            await _sqlExecutor.ExecuteAsync(executeString, new { Id = id, TenantId = tenantId });
        }

    }
}
