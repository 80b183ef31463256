using Abp.Domain.Entities;
using Saas.SerialNo.Service;

namespace Mirero.BillSerialNo
{
    /// <summary>
    /// A tenant's bill number rule, in MGF_BillSerial.
    /// </summary>
    public class MgfBillSerialEntity : Entity<int>, IBillSerial, IMustHaveTenant
    {
        public string BillType { get; set; }

        public string Code { get; set; }

        public int TenantId { get; set; }
    }

    /// <summary>
    /// A tenant's bill number counter, in MGF_BillSerialEntity.
    /// </summary>
    public class MgfBillSerialSniEntity : Entity<int>, IBillSerialSni, IMustHaveTenant
    {
        public string Group { get; set; }

        public int YearMoth { get; set; }

        public int Serial { get; set; }

        public int TenantId { get; set; }
    }
}
