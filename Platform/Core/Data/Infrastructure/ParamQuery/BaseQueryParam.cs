using System;

namespace IS.DaldeNia.Platform.Core.Data.Infrastructure.ParamQuery
{
    /// <summary>
    /// Filter, search, sort and paging of a list. Every other filled property filters the rows on
    /// the list entity's property of the same name.
    /// </summary>
    public class BaseQueryParam
    {
        public long? inspectorate_Id { get; set; }
        /// <summary>
        /// 1-based page; limit is the page size, no limit gives every row.
        /// </summary>
        public int? page { get; set; }
        public int? limit { get; set; }
        /// <summary>
        /// A field name, optionally followed by "asc" or "desc".
        /// </summary>
        public string sort { get; set; }
        public string search { get; set; }
    }

    /// <summary>
    /// A list limited to a period.
    /// </summary>
    public class RegisterQueryParam : BaseQueryParam
    {
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
    }
}
