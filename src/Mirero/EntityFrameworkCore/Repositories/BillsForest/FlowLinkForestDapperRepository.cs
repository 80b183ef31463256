/*
 * Counts and pages FlowLinkForestEntity rows by passing each call straight to the Dapper
 * repository, which turns the predicate expression into the query.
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
using Mirero.Framework.BillsForest.Repositories;
using Mirero.Framework.BillsForest;

namespace Mirero.EntityFrameworkCore.Repositories.BillsForest
{

    public class FlowLinkForestDapperRepository : IFlowLinkForestDapperRepository, ITransientDependency
    {
        protected readonly IDapperRepository<FlowLinkForestEntity, long> _dapperRepository;

        public FlowLinkForestDapperRepository(IDapperRepository<FlowLinkForestEntity, long> dapperRepository)
        {
            _dapperRepository = dapperRepository;
        }

        public async Task<int> CountAsync(Expression<Func<FlowLinkForestEntity, bool>> predicate)
        {
            return await _dapperRepository.CountAsync(predicate);
        }

        public async Task<IEnumerable<FlowLinkForestEntity>> GetAllPagedAsync(Expression<Func<FlowLinkForestEntity, bool>> predicate, int pageNumber, int itemsPerPage, string sortingProperty, bool ascending = true)
        {
            // pageNumber, itemsPerPage, sortingProperty and ascending pass through unchanged.
            // Their meaning, including whether pages count from zero or one, is the Dapper
            // repository's.
            return await _dapperRepository.GetAllPagedAsync(predicate, pageNumber, itemsPerPage, sortingProperty, ascending);
        }
    }
}
