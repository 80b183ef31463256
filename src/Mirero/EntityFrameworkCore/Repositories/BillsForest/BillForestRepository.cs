/*
 * Stores flow-link targets as FlowLinkForestEntity rows. Inserts, updates and filtered reads go
 * through the EF Core repository, while loading and deleting by id go through the Dapper
 * repository. Incoming FlowLinkTarget objects are wrapped in a new FlowLinkForestEntity before
 * writing, and results come back typed as FlowLinkTarget.
 */
using System.Linq.Expressions;
using Microsoft.EntityFrameworkCore;
using System.Linq;
using Saas.BillsForest.Share;
using Abp.Domain.Repositories;
using Saas.BillsForest.Repositories;
using Abp.Dapper.Repositories;
using Abp.Dependency;
using System.Text.RegularExpressions;
using Mirero.Framework.BillsForest;

namespace Mirero.EntityFrameworkCore.Repositories.BillsForest
{
    public class BillForestRepository : IBillForestRepository, ITransientDependency
    {
        protected readonly IRepository<FlowLinkForestEntity, long> _repository;
        protected readonly IDapperRepository<FlowLinkForestEntity, long> _dapperRepository;

        public BillForestRepository(IRepository<FlowLinkForestEntity, long> repository, IDapperRepository<FlowLinkForestEntity, long> dapperRepository)
        {
            _repository = repository;
            _dapperRepository = dapperRepository;
        }

        public virtual async Task<FlowLinkTarget> InsertAndGetIdAsync(FlowLinkTarget entity)
        {
            var data = new FlowLinkForestEntity(entity);
            // The wrapper, not the argument, receives the generated Id, so callers must use the
            // returned object to see it.
            await _repository.InsertAndGetIdAsync(data);
            return data;
        }

        public virtual async Task DeleteAsync(long id)
        {
            // The row is loaded first because the Dapper delete takes an entity rather than an id.
            var deleteEntity = await _dapperRepository.GetAsync(id);
            await _dapperRepository.DeleteAsync(deleteEntity);
        }

        public virtual async Task<List<FlowLinkTarget>> GetTargetOfLastAsync(string lastBillId, string lastBillName)
        {
            // Both the last bill id and its name must match exactly.
            return (await _repository.GetAllListAsync(u => u.LastBillId == lastBillId && u.LastBillName == lastBillName)).ToList<FlowLinkTarget>();
        }

        /// <summary>
        /// For example, with linkNode "B", a BillFullRelation of "A&gt;B&gt;C" or "B" matches,
        /// while "A&gt;BB&gt;C" does not.
        /// </summary>
        public virtual async Task<List<FlowLinkTarget>> GetTargetRelationLinksAsync(string linkNode)
        {
            // Matches linkNode as a whole node of BillFullRelation, between '>' separators or the
            // ends. linkNode is escaped, so its characters match only themselves.
            return (await _repository.GetAllListAsync(u => Regex.IsMatch(u.BillFullRelation, $"(^|>){Regex.Escape(linkNode)}(>|$)"))).ToList<FlowLinkTarget>();
        }

        public virtual async Task UpdateAsync(FlowLinkTarget entity)
        {
            // The object InsertAndGetIdAsync returned is already the stored FlowLinkForestEntity;
            // any other target is wrapped as for the insert.
            await _repository.UpdateAsync(entity as FlowLinkForestEntity ?? new FlowLinkForestEntity(entity));
        }
    }
}
