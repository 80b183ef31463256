namespace Saas.SerialNo.Service
{
    /// <summary>
    /// A bill number rule: the code that numbers a bill type.
    /// </summary>
    public interface IBillSerial
    {
        int Id { get; set; }

        string BillType { get; set; }

        string Code { get; set; }
    }

    /// <summary>
    /// A bill number counter: the last Serial issued for a group in a YearMoth period.
    /// </summary>
    public interface IBillSerialSni
    {
        int Id { get; set; }

        string Group { get; set; }

        int YearMoth { get; set; }

        int Serial { get; set; }
    }

    /// <summary>
    /// Bill number rules and counters of the session tenant.
    /// </summary>
    public interface ISerialNoDapperRepository
    {
        IBillSerialSni CreateNodeSerialNo(IBillSerialSni serialNoEntity);

        int CreateSerialNo(IBillSerialSni serialNoEntity);

        IBillSerialSni GetSerialNo(string group, int yearMoth);

        IBillSerial GetSerialNoGroup(string billType);

        IBillSerial GetSerialNoGroupByCode(string code);

        void UpNextSerialNo(IBillSerialSni serialNo);
    }
}

namespace Saas.SerialNo.Service.Repositories
{
    /// <summary>
    /// Bill number rules and counters of an explicit tenant.
    /// </summary>
    public interface ISerialNoRepository
    {
        Task<IBillSerial> GetNoGenerateGroupAsync(string billType, int tenantId);

        Task<IBillSerialSni> GetSerialNumberAsync(string group, int serialNumber, int tenantId);

        Task<IBillSerialSni> InitSerialAsync(IBillSerialSni mgBillSerialEntities, int tenantId);

        Task CreateSerialNumber(IBillSerialSni serial, int tenantId);

        Task UpNextSerialNumberAsync(int id, int tenantId);
    }
}
