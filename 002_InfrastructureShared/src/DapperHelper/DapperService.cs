/*
 * Runs SQL Server queries and commands through Dapper. Every method creates its connection through
 * GetDbconnection and passes the caller's connection string straight to it. The one exception is
 * GetAllAsync, which falls back to the DefaultConnection value read once in the constructor.
 * GetAsync is only a second name for QueryFirstOrDefaultAsync.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using Dapper;
using Microsoft.Data.SqlClient;
using Microsoft.Extensions.Configuration;

namespace Infrastructure.Shared.DapperHelper
{
    /// <summary>
    /// Opens a new SqlConnection per call on the connection string passed in and disposes it when
    /// the call ends.
    /// </summary>
    public class DapperService : IDapper
    {
        private readonly string _defaultConnectionString;

        public DapperService(IConfiguration configuration)
        {
            // Reads ConnectionStrings:DefaultConnection, which is null when that key is absent;
            // only GetAllAsync uses it.
            _defaultConnectionString = configuration.GetConnectionString("DefaultConnection");
        }

        public IDbConnection GetDbconnection(string connectionString)
        {
            return new SqlConnection(connectionString);
        }

        public async Task<int> ExecuteAsync(string sql, object param, CommandType commandType, string connectionString)
        {
            using IDbConnection connection = GetDbconnection(connectionString);
            // Dapper opens the still-closed connection for this call and closes it afterwards. The
            // result is the row count the command reports, or -1 when the command suppresses
            // counts.
            return await connection.ExecuteAsync(sql, param, commandType: commandType).ConfigureAwait(false);
        }

        public Task<T> GetAsync<T>(string sql, object param, CommandType commandType, string connectionString)
        {
            // Zero rows give default(T): null for a class, 0 for an int.
            return QueryFirstOrDefaultAsync<T>(sql, param, commandType, connectionString);
        }

        /// <summary>
        /// The first row mapped to T, or default(T) when the query returns no rows.
        /// </summary>
        public async Task<T> QueryFirstOrDefaultAsync<T>(string sql, object param, CommandType commandType, string connectionString)
        {
            using IDbConnection connection = GetDbconnection(connectionString);
            return await connection.QueryFirstOrDefaultAsync<T>(sql, param, commandType: commandType).ConfigureAwait(false);
        }

        public async Task<List<T>> GetAllAsync<T>(string sql, object param, CommandType commandType = CommandType.Text, string connectionString = null)
        {
            using IDbConnection connection = GetDbconnection(connectionString ?? _defaultConnectionString);
            var rows = await connection.QueryAsync<T>(sql, param, commandType: commandType).ConfigureAwait(false);
            // QueryAsync buffers rows by default, so they are all read before the connection is
            // disposed; ToList only changes the container.
            return rows.ToList();
        }

        public async Task<IEnumerable<T>> StoredProcedureAsync<T>(string storedProcedure, object param, string connectionStringName)
        {
            using IDbConnection connection = GetDbconnection(connectionStringName);
            return await connection.QueryAsync<T>(storedProcedure, param, commandType: CommandType.StoredProcedure).ConfigureAwait(false);
        }
    }
}
