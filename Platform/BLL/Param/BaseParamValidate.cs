using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using IS.DaldeNia.Platform.Core.Data.Infrastructure.ParamQuery;
using IS.DaldeNia.Platform.DAL.Common;

namespace IS.DaldeNia.Platform.BLL.Param
{
    /// <summary>
    /// Validation parameters of a save; Answers holds the caller's answers to questions by id.
    /// </summary>
    public class BaseParamValidate
    {
        public Dictionary<int, bool> Answers { get; set; } = new Dictionary<int, bool>();
    }

    /// <summary>
    /// The query parameters that came with a save, as a JSON object.
    /// </summary>
    public class QueryParamDeserialize
    {
        private readonly Dictionary<string, string> values = new Dictionary<string, string>();

        public QueryParamDeserialize(string json)
        {
            if (!string.IsNullOrWhiteSpace(json))
            {
                using (var document = JsonDocument.Parse(json))
                {
                    foreach (var property in document.RootElement.EnumerateObject())
                    {
                        values[property.Name] = property.Value.ValueKind == JsonValueKind.String
                            ? property.Value.GetString() : property.Value.GetRawText();
                    }
                }
            }
        }

        /// <summary>
        /// Null when the key is missing or not a whole number.
        /// </summary>
        public int? GetInt(string key)
        {
            return values.TryGetValue(key, out string value) && int.TryParse(value, out int number) ? number : (int?)null;
        }

        public long? GetLong(string key)
        {
            return values.TryGetValue(key, out string value) && long.TryParse(value, out long number) ? number : (long?)null;
        }
    }

    public static class LinqQueryParamDeserialize
    {
        /// <summary>
        /// Searches the items' text properties for param.search and sorts them by param.sort, or
        /// by defaultSortField when no sort is given. No paging.
        /// </summary>
        public static List<T> GetSearchAndSort<T>(List<T> items, BaseQueryParam param, string defaultSortField)
        {
            var query = QueryBuilder.Search(items.AsQueryable(), param.search, typeof(T).GetProperties());
            var sort = Infrastructure.Enum.SortingValue.Parse(param.sort) ?? new Infrastructure.Enum.SortingValue(defaultSortField);
            var property = typeof(T).GetProperties().FirstOrDefault(x => string.Equals(x.Name, sort.FieldName, System.StringComparison.OrdinalIgnoreCase));
            return QueryBuilder.OrderBy(query, property, sort.Order == Infrastructure.Enum.OrderType.Desc).ToList();
        }
    }
}
