/*
 * Describes a tenant's named configuration values. The Dapper repository contract reads them one
 * by Id, counts them by predicate, or returns a page sorted by a named property.
 */
using System.Linq.Expressions;
using Abp.Domain.Entities;
using Mirero.SaasCore.ProcessConfs;

namespace Mirero.SaasCore.ProcessConfs
{
    /// <summary>
    /// A process configuration of a tenant, in MGF_MgConfigure.
    /// </summary>
    public class MgfConfigureEntity : Entity<int>
    {
        public int? TenantId { get; set; }

        public string Name { get; set; }

        public string Value { get; set; }
    }
}

namespace Mirero.Framework.InnerData.Repositories
{
    public interface IMgConfDapperRepository
    {
        Task<MgfConfigureEntity> GetAsync(int id);

        Task<int> CountAsync(Expression<Func<MgfConfigureEntity, bool>> predicate);

        Task<IEnumerable<MgfConfigureEntity>> GetAllPagedAsync(Expression<Func<MgfConfigureEntity, bool>> predicate, int pageNumber, int itemsPerPage, string sortingProperty, bool ascending = true);
    }
}
