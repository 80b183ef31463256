// Stand-in for Abp.Dapper, which no registry here serves. It opens a MySqlConnection on the
// connection string of Abp's IConnectionStringResolver and hands the SQL to Dapper. Entity reads
// select the class map's columns from the map's table; predicates, sorting and paging are applied
// to the rows read, and pages are counted from 0. No tenant filter is applied.
using System.Linq.Expressions;
using Abp.Domain.Entities;
using Abp.Domain.Uow;
using Dapper;
using DapperExtensions.Mapper;
using MySqlConnector;

namespace Abp.Dapper.Repositories
{
    public interface IDapperRepository<TEntity, TPrimaryKey> where TEntity : class, IEntity<TPrimaryKey>
    {
        IEnumerable<T> Query<T>(string query, object parameters = null);

        Task<IEnumerable<T>> QueryAsync<T>(string query, object parameters = null);

        Task<int> ExecuteAsync(string query, object parameters = null);

        Task<TEntity> GetAsync(TPrimaryKey id);

        Task DeleteAsync(TEntity entity);

        Task<int> CountAsync(Expression<Func<TEntity, bool>> predicate);

        Task<IEnumerable<TEntity>> GetAllAsync(Expression<Func<TEntity, bool>> predicate);

        Task<IEnumerable<TEntity>> GetAllPagedAsync(Expression<Func<TEntity, bool>> predicate, int pageNumber, int itemsPerPage, string sortingProperty, bool ascending = true);
    }

    /// <summary>
    /// Each call opens its own connection. Abp.Dapper's repositories instead use the connection and
    /// transaction of the current unit of work.
    /// </summary>
    public class DapperRepository<TEntity, TPrimaryKey> : IDapperRepository<TEntity, TPrimaryKey> where TEntity : class, IEntity<TPrimaryKey>
    {
        private readonly IConnectionStringResolver _connectionStringResolver;

        public DapperRepository(IConnectionStringResolver connectionStringResolver)
        {
            _connectionStringResolver = connectionStringResolver;
        }

        private static IClassMapper ClassMap => global::DapperExtensions.DapperExtensions.GetMap(typeof(TEntity));

        private static string SelectSql => "SELECT " + string.Join(", ", ClassMap.Columns.Select(c => "`" + c + "`")) + " FROM `" + ClassMap.TableName + "`";

        private MySqlConnection Connection()
        {
            return new MySqlConnection(_connectionStringResolver.GetNameOrConnectionString(new ConnectionStringResolveArgs()));
        }

        public IEnumerable<T> Query<T>(string query, object parameters = null)
        {
            using var connection = Connection();
            return connection.Query<T>(query, parameters);
        }

        public async Task<IEnumerable<T>> QueryAsync<T>(string query, object parameters = null)
        {
            using var connection = Connection();
            return await connection.QueryAsync<T>(query, parameters);
        }

        public async Task<int> ExecuteAsync(string query, object parameters = null)
        {
            using var connection = Connection();
            return await connection.ExecuteAsync(query, parameters);
        }

        public async Task<TEntity> GetAsync(TPrimaryKey id)
        {
            return (await QueryAsync<TEntity>(SelectSql + " WHERE `Id` = @Id", new { Id = id })).FirstOrDefault();
        }

        public async Task DeleteAsync(TEntity entity)
        {
            // This stub always removes the row. Abp.Dapper instead marks an ISoftDelete entity as
            // deleted and updates it.
            await ExecuteAsync("DELETE FROM `" + ClassMap.TableName + "` WHERE `Id` = @Id", new { entity.Id });
        }

        public async Task<int> CountAsync(Expression<Func<TEntity, bool>> predicate)
        {
            return (await GetAllAsync(predicate)).Count();
        }

        public async Task<IEnumerable<TEntity>> GetAllAsync(Expression<Func<TEntity, bool>> predicate)
        {
            return (await QueryAsync<TEntity>(SelectSql)).Where(predicate.Compile()).ToList();
        }

        public async Task<IEnumerable<TEntity>> GetAllPagedAsync(Expression<Func<TEntity, bool>> predicate, int pageNumber, int itemsPerPage, string sortingProperty, bool ascending = true)
        {
            var property = typeof(TEntity).GetProperty(sortingProperty);
            var rows = await GetAllAsync(predicate);
            var sorted = ascending ? rows.OrderBy(property.GetValue) : rows.OrderByDescending(property.GetValue);
            return sorted.Skip(pageNumber * itemsPerPage).Take(itemsPerPage).ToList();
        }
    }
}
