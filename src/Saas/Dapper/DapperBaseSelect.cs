using System.ComponentModel.DataAnnotations.Schema;
using System.Linq.Expressions;
using System.Reflection;
using Abp.Dapper.Repositories;
using Abp.Domain.Entities;

namespace Saas.Dapper.Repositories
{
    /// <summary>
    /// Reads the rows of the table DbCurrent names, all or by Id; a predicate read goes to the
    /// Dapper repository.
    /// </summary>
    public abstract class DapperBaseSelect<TEntity, TKey> where TEntity : class, IEntity<TKey>
    {
        protected readonly IDapperRepository<TEntity, TKey> _dapperRepository;

        /// <summary>
        /// The table read.
        /// </summary>
        public abstract string DbCurrent { get; }

        protected DapperBaseSelect(IDapperRepository<TEntity, TKey> dapperRepository)
        {
            _dapperRepository = dapperRepository;
        }

        /// <summary>
        /// The table name of the type's [Table] attribute.
        /// </summary>
        protected string GetEntityTableName(Type type)
        {
            return type.GetCustomAttribute<TableAttribute>()?.Name;
        }

        public virtual async Task<IEnumerable<TEntity>> GetAllAsync()
        {
            return await _dapperRepository.QueryAsync<TEntity>("SELECT * FROM `" + DbCurrent + "`");
        }

        public virtual async Task<IEnumerable<TEntity>> GetAllAsync(Expression<Func<TEntity, bool>> predicate)
        {
            return await _dapperRepository.GetAllAsync(predicate);
        }

        public virtual async Task<TEntity> GetAsync(TKey id)
        {
            return (await _dapperRepository.QueryAsync<TEntity>("SELECT * FROM `" + DbCurrent + "` WHERE `Id` = @Id", new { Id = id })).FirstOrDefault();
        }
    }
}
