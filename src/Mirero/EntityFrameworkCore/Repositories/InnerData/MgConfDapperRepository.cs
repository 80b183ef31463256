/*
 * Exposes reads of MgfConfigureEntity configuration rows by forwarding each call unchanged to an
 * injected ABP Dapper repository. It offers a lookup by integer key, a count by predicate, and a
 * paged, sorted query. No SQL or tenant scope is added here, so the results are whatever the
 * underlying repository returns.
 */
using Abp.Dapper.Repositories;
using Abp.Dependency;
using Dapper;
using Mirero.Framework.InnerData.Repositories;
using Mirero.SaasCore.ProcessConfs;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace Mirero.EntityFrameworkCore.Repositories.InnerData
{
    public class MgConfDapperRepository : IMgConfDapperRepository, ITransientDependency
    {
        /// <summary>
        /// The single data source; each method delegates to it.
        /// </summary>
        protected readonly IDapperRepository<MgfConfigureEntity, int> _repository;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="repository"></param>
        public MgConfDapperRepository(IDapperRepository<MgfConfigureEntity, int> repository)
        {
            _repository = repository;
        }


        /// <summary>
        /// 获取流程定义对象
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public virtual async Task<MgfConfigureEntity> GetAsync(int id)
        {
            // Only this method is virtual, so a subclass can replace the key lookup but not
            // counting or paging.
            return await _repository.GetAsync(id);
        }

        public async Task<int> CountAsync(Expression<System.Func<MgfConfigureEntity, bool>> predicate)
        {
            // The predicate is an expression tree, so the repository can translate it instead of
            // evaluating it in memory.
            return await _repository.CountAsync(predicate);
        }

        public async Task<IEnumerable<MgfConfigureEntity>> GetAllPagedAsync(Expression<System.Func<MgfConfigureEntity, bool>> predicate,
            int pageNumber,
            int itemsPerPage,
            string sortingProperty,
           bool ascending = true) {
            // Arguments pass through in the same order; ascending defaults to true, and the
            // underlying GetAllPagedAsync decides the page-number base and how sortingProperty is
            // read.
            return await _repository.GetAllPagedAsync(predicate,
                pageNumber,
                itemsPerPage,
                sortingProperty,
                ascending);
        }
    }
}
