// Replacement for the DevExtreme.AspNet.Data package (not served by any registry here): sorts and
// pages the sequence it is given and reports the page with the total count.
using System.Collections;
using DevExtreme.AspNet.Data.ResponseModel;

namespace DevExtreme.AspNet.Data
{
    public static class DataSourceLoader
    {
        /// <summary>
        /// Only Sort, Skip, Take and RequireTotalCount are handled here, and only on top-level
        /// public properties. The DevExtreme loader also applies filtering, grouping and summaries.
        /// </summary>
        public static LoadResult Load<T>(IEnumerable<T> source, DataSourceLoadOptions options)
        {
            var items = (source ?? Enumerable.Empty<T>()).ToList();
            IEnumerable<T> sorted = items;
            IOrderedEnumerable<T> ordered = null;
            foreach (var sort in options?.Sort ?? Array.Empty<SortingInfo>())
            {
                var property = typeof(T).GetProperty(sort.Selector ?? "", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.IgnoreCase);
                if (property == null)
                    continue;
                Func<T, object> key = item => property.GetValue(item);
                ordered = ordered == null
                    ? (sort.Desc ? items.OrderByDescending(key) : items.OrderBy(key))
                    : (sort.Desc ? ordered.ThenByDescending(key) : ordered.ThenBy(key));
            }
            if (ordered != null)
                sorted = ordered;
            if (options?.Skip > 0)
                sorted = sorted.Skip(options.Skip);
            if (options?.Take > 0)
                sorted = sorted.Take(options.Take);
            return new LoadResult
            {
                data = sorted.ToList(),
                totalCount = options?.RequireTotalCount == true ? items.Count : -1
            };
        }

        public static Task<LoadResult> LoadAsync<T>(IEnumerable<T> source, DataSourceLoadOptions options, CancellationToken cancellationToken = default)
        {
            cancellationToken.ThrowIfCancellationRequested();
            return Task.FromResult(Load(source, options));
        }
    }
}

namespace DevExtreme.AspNet.Data.ResponseModel
{
    public class LoadResult
    {
        public IEnumerable data { get; set; }
        public int totalCount { get; set; } = -1;
    }
}
