using Abp.Domain.Entities;
using Saas.BillPushed.Domain;
using Saas.BillsForest.Share;

namespace Saas.BillPushed.Domain
{
    /// <summary>
    /// A push-down link from a source bill to a target bill, a row of the source type's "_R" table.
    /// </summary>
    public interface ILinkDown
    {
        int SourceId { get; set; }

        int TargetId { get; set; }

        string TargetName { get; set; }

        string TargetTitle { get; set; }

        string TargetTableName { get; set; }
    }

    public class LinkDownBase : ILinkDown, IMustHaveTenant
    {
        public int SourceId { get; set; }

        public int TargetId { get; set; }

        public string TargetName { get; set; }

        public string TargetTitle { get; set; }

        public string TargetTableName { get; set; }

        public string TargetBillNo { get; set; }

        public int TenantId { get; set; }
    }

    /// <summary>
    /// A link seen from its target: the source bill's BillNo, name and title.
    /// </summary>
    public class LinkUpBase
    {
        public int SourceId { get; set; }

        public string SourceBillNo { get; set; }

        public string SourceName { get; set; }

        public string SourceTitle { get; set; }
    }
}

namespace Saas.BillPushed.Service.Repositories
{
    public interface ILinkDownDapperRepository
    {
        Task<List<ILinkDown>> GetAllLinkDwonAsync(string billType, int sourceId);

        Task<List<LinkDownBase>> GetAllLinkDwonAsync(string upBillType, int sourceId, string dwonBillType);

        Task<List<LinkUpBase>> GetAllLinkUpAsync(string upBillType, string dwonBillType, int targetId);

        Task<IBillApproved> GetSourceApproveStatusAsync(string billTableName, int fSourceId);
    }

    public interface IPushTargetDapperRepository
    {
        Task RemoveLinkDownAsync(string sourceType, int id);

        Task<ILinkDown> SaveLinkDownAsync(string sourceType, ILinkDown linkDown);
    }
}
