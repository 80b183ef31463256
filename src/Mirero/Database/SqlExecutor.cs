/*
 * Runs raw SQL for other services through Dapper, synchronously or asynchronously. Every call
 * builds a new MySqlConnection from the resolver's default connection string and disposes it
 * before returning. No connection or transaction is shared between calls, and none is shared with
 * any unit of work begun around them. Each statement therefore stands alone.
 */
using Abp.Dependency;
using Abp.Domain.Uow;
using Dapper;
using MySqlConnector;

namespace Mirero.Database
{
    /// <summary>
    /// Runs plain SQL with its parameters against the default database.
    /// </summary>
    public interface ISqlExecutor
    {
        IEnumerable<T> Query<T>(string sql, object param = null);

        Task<IEnumerable<T>> QueryAsync<T>(string sql, object param = null);

        int Execute(string sql, object param = null);

        Task<int> ExecuteAsync(string sql, object param = null);
    }

    /// <summary>
    /// Runs the SQL with Dapper, each call on its own MySqlConnection to the connection string that
    /// Abp's IConnectionStringResolver gives.
    /// </summary>
    public class SqlExecutor : ISqlExecutor, ITransientDependency
    {
        private readonly IConnectionStringResolver _connectionStringResolver;

        public SqlExecutor(IConnectionStringResolver connectionStringResolver)
        {
            _connectionStringResolver = connectionStringResolver;
        }

        private MySqlConnection CreateConnection()
        {
            // The empty args ask the resolver for its default. SaasEntityFrameworkCoreModule sets
            // that default to a full connection string, which MySqlConnection can parse directly.
            return new MySqlConnection(_connectionStringResolver.GetNameOrConnectionString(new ConnectionStringResolveArgs()));
        }

        public IEnumerable<T> Query<T>(string sql, object param = null)
        {
            using var connection = CreateConnection();
            // Dapper buffers the rows by default, so the sequence is fully read before the using
            // disposes the connection.
            return connection.Query<T>(sql, param);
        }

        public async Task<IEnumerable<T>> QueryAsync<T>(string sql, object param = null)
        {
            using var connection = CreateConnection();
            return await connection.QueryAsync<T>(sql, param);
        }

        public int Execute(string sql, object param = null)
        {
            using var connection = CreateConnection();
            return connection.Execute(sql, param);
        }

        public async Task<int> ExecuteAsync(string sql, object param = null)
        {
            using var connection = CreateConnection();
            return await connection.ExecuteAsync(sql, param);
        }
    }
}
