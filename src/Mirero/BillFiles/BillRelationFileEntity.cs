using Abp.Domain.Entities;

namespace Mirero.BillFiles
{
    /// <summary>
    /// An attachment of a bill, with its size in bytes. TenantId null is the host.
    /// </summary>
    public class BillRelationFileEntity : Entity<long>
    {
        public int? TenantId { get; set; }

        public long FileSize { get; set; }
    }
}

namespace Mirero.Saas.TenantFile
{
    public interface ITenantFileDapperRepository
    {
        Task<long> GetTenantFilesUseSizeAsync();
    }
}
