/*
 * Lets a shared bill forest link be stored as its own row type. The copying constructor takes a
 * FlowLinkTarget's Id and chain fields into a FlowLinkForestEntity, and the Dapper repository
 * contract counts and pages such rows by predicate.
 */
using System.Linq.Expressions;
using Saas.BillsForest.Share;

namespace Mirero.Framework.BillsForest
{
    /// <summary>
    /// The stored row of a bill forest link, in GV_FlowLinkForest.
    /// </summary>
    public class FlowLinkForestEntity : FlowLinkTarget
    {
        public FlowLinkForestEntity()
        {
        }

        /// <summary>
        /// Copies the key and the three chain fields, so later changes to target's properties do
        /// not reach this row.
        /// </summary>
        public FlowLinkForestEntity(FlowLinkTarget target)
        {
            Id = target.Id;
            LastBillId = target.LastBillId;
            LastBillName = target.LastBillName;
            BillFullRelation = target.BillFullRelation;
        }
    }
}

namespace Mirero.Framework.BillsForest.Repositories
{
    public interface IFlowLinkForestDapperRepository
    {
        Task<int> CountAsync(Expression<Func<FlowLinkForestEntity, bool>> predicate);

        Task<IEnumerable<FlowLinkForestEntity>> GetAllPagedAsync(Expression<Func<FlowLinkForestEntity, bool>> predicate, int pageNumber, int itemsPerPage, string sortingProperty, bool ascending = true);
    }
}
