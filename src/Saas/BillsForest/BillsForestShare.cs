using Abp.Domain.Entities;
using Saas.BillsForest.Share;

namespace Saas.BillsForest.Share
{
    /// <summary>
    /// A link of the bill forest: the last bill of a chain and the full relation path, whose nodes
    /// are separated by '>'.
    /// </summary>
    public class FlowLinkTarget : Entity<long>
    {
        public string LastBillId { get; set; }

        public string LastBillName { get; set; }

        public string BillFullRelation { get; set; }
    }

    /// <summary>
    /// A bill row's Id and approval status.
    /// </summary>
    public interface IBillApproved
    {
        int Id { get; set; }

        int ApproveStatus { get; set; }
    }

    public class BillApproved : IBillApproved
    {
        public int Id { get; set; }

        public int ApproveStatus { get; set; }
    }

    public class BillFullApproveWithBillNo : BillApproved
    {
        public string BillNo { get; set; }
    }
}

namespace Saas.BillsForest.Repositories
{
    public interface IBillForestRepository
    {
        Task<FlowLinkTarget> InsertAndGetIdAsync(FlowLinkTarget entity);

        Task DeleteAsync(long id);

        Task<List<FlowLinkTarget>> GetTargetOfLastAsync(string lastBillId, string lastBillName);

        Task<List<FlowLinkTarget>> GetTargetRelationLinksAsync(string linkNode);

        Task UpdateAsync(FlowLinkTarget entity);
    }

    public interface IBillEntityRepository
    {
        Task<bool> AnyAsync(string billId, string billType);

        Task<IBillApproved> GetApproveStatusAsync(string billTableName, string fSourceId);

        Task<BillFullApproveWithBillNo> GetBillFullAsync(string billTableName, string fSourceId);

        Task<T> GetBillFullAsync<T>(string billTableName, string fSourceId) where T : BillFullApproveWithBillNo;
    }
}
