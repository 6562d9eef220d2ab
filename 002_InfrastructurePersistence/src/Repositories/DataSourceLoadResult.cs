using Dapper;
using DevExtreme.AspNet.Data;
using DevExtreme.AspNet.Data.ResponseModel;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using static Application.Dtos.InternalPayersDto;

namespace Infrastructure.Persistence.Repositories
{
    /// <summary>
    /// The page of tax agents left after the DevExtreme load options, with the row count before paging.
    /// </summary>
    public class DataSourceLoadResult
    {
        public List<TaxAgents> data { get; set; }
        public int totalCount { get; set; }
    }

    public static class DataSourceLoadResultExtensions
    {
        /// <summary>
        /// Reads the first result set of the grid as tax agents, then sorts and pages it with the load options.
        /// </summary>
        public static async Task<DataSourceLoadResult> ToDataSourceLoadResultAsync(this Task<SqlMapper.GridReader> gridReader, DataSourceLoadOptions loadOptions)
        {
            using SqlMapper.GridReader reader = await gridReader.ConfigureAwait(false);
            List<TaxAgents> rows = (await reader.ReadAsync<TaxAgents>().ConfigureAwait(false)).ToList();
            LoadResult loadResult = DataSourceLoader.Load(rows, loadOptions);
            return new DataSourceLoadResult
            {
                data = loadResult.data.Cast<TaxAgents>().ToList(),
                totalCount = rows.Count
            };
        }
    }
}
