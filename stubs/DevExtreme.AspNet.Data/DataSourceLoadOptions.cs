// Replacement for the DevExtreme.AspNet.Data package (not served by any registry here): the load
// options the controllers take, bound from the query string (skip, take, sort, requireTotalCount).
using System.Text.Json;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.ModelBinding;

namespace DevExtreme.AspNet.Data
{
    [ModelBinder(BinderType = typeof(DataSourceLoadOptionsBinder))]
    public class DataSourceLoadOptions
    {
        public int Skip { get; set; }
        public int Take { get; set; }
        public bool RequireTotalCount { get; set; }
        public SortingInfo[] Sort { get; set; }
        public string[] PrimaryKey { get; set; }
    }

    public class SortingInfo
    {
        public string Selector { get; set; }
        public bool Desc { get; set; }
    }

    public class DataSourceLoadOptionsBinder : IModelBinder
    {
        /// <summary>
        /// Reads only skip, take, requireTotalCount and sort; the DevExtreme binder also parses
        /// filter, group and summary options, which this stub drops.
        /// </summary>
        public Task BindModelAsync(ModelBindingContext bindingContext)
        {
            var query = bindingContext.HttpContext.Request.Query;
            var options = new DataSourceLoadOptions();
            if (int.TryParse(query["skip"], out var skip))
                options.Skip = skip;
            if (int.TryParse(query["take"], out var take))
                options.Take = take;
            if (bool.TryParse(query["requireTotalCount"], out var requireTotalCount))
                options.RequireTotalCount = requireTotalCount;
            string sort = query["sort"];
            if (!string.IsNullOrWhiteSpace(sort))
            {
                try
                {
                    options.Sort = JsonSerializer.Deserialize<SortingInfo[]>(sort, new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
                }
                catch (JsonException)
                {
                    bindingContext.ModelState.AddModelError("sort", "sort must be a JSON array of {selector, desc}.");
                    bindingContext.Result = ModelBindingResult.Failed();
                    return Task.CompletedTask;
                }
            }
            bindingContext.Result = ModelBindingResult.Success(options);
            return Task.CompletedTask;
        }
    }
}
