namespace IS.DaldeNia.Platform.BLL.Infrastructure.Enum
{
    public enum OrderType
    {
        Asc,
        Desc
    }

    /// <summary>
    /// A list's sort: a field name and a direction, ascending unless told otherwise.
    /// </summary>
    public class SortingValue
    {
        public SortingValue(string fieldName)
            : this(fieldName, OrderType.Asc)
        {
        }

        public SortingValue(string fieldName, OrderType order)
        {
            FieldName = fieldName;
            Order = order;
        }

        public string FieldName { get; }
        public OrderType Order { get; }

        /// <summary>
        /// Reads "Field" or "Field asc" / "Field desc"; blank text gives null.
        /// </summary>
        public static SortingValue Parse(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return null;
            }

            var parts = text.Trim().Split(' ', System.StringSplitOptions.RemoveEmptyEntries);
            bool descending = parts.Length > 1 && string.Equals(parts[1], "desc", System.StringComparison.OrdinalIgnoreCase);
            return new SortingValue(parts[0], descending ? OrderType.Desc : OrderType.Asc);
        }
    }
}
