using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;

namespace Infrastructure.Shared.DapperHelper
{
    /// <summary>
    /// Every connectionString / connectionStringName argument is a full SQL Server connection
    /// string, such as the AppSettings *Connection values.
    /// </summary>
    public interface IDapper
    {
        IDbConnection GetDbconnection(string connectionString);

        Task<int> ExecuteAsync(string sql, object param, CommandType commandType, string connectionString);

        Task<T> GetAsync<T>(string sql, object param, CommandType commandType, string connectionString);

        Task<T> QueryFirstOrDefaultAsync<T>(string sql, object param, CommandType commandType, string connectionString);

        /// <summary>
        /// Without a command type the SQL runs as text; without a connection string it runs on
        /// ConnectionStrings:DefaultConnection.
        /// </summary>
        Task<List<T>> GetAllAsync<T>(string sql, object param, CommandType commandType = CommandType.Text, string connectionString = null);

        Task<IEnumerable<T>> StoredProcedureAsync<T>(string storedProcedure, object param, string connectionStringName);
    }
}
