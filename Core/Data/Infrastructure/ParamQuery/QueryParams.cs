using IS.DaldeNia.Platform.Core.Data.Infrastructure.ParamQuery;

namespace IS.DaldeNia.Core.Data.Infrastructure.ParamQuery
{
    public class AccidentQueryParam : BaseQueryParam
    {
    }
}

namespace IS.DaldeNia.Core.Data.Infrastructure.ParamQuery.NSI
{
    public class AutoCompleteQueryParam : BaseQueryParam
    {
        public long? Inspector_Id { get; set; }
        /// <summary>
        /// The autocomplete type whose values are listed.
        /// </summary>
        public long? Type_Id { get; set; }
    }

    public class BusinessCalendarQueryParam : BaseQueryParam
    {
    }

    /// <summary>
    /// Factories are listed for the main inspectorate or in centralised mode whole, otherwise for
    /// inspectorate_Id only.
    /// </summary>
    public class OriginFactoryQueryParam : BaseQueryParam
    {
        public bool IsMain { get; set; }
        public bool IsCentralizedMarkReference { get; set; }
    }

    public class ReportInspectorateQueryParam : BaseQueryParam
    {
    }
}

namespace IS.DaldeNia.Core.Data.Infrastructure.ParamQuery.NSI.FSSP
{
    public class FSSPRequestQueryParam : BaseQueryParam
    {
    }
}

namespace IS.DaldeNia.Core.Data.Infrastructure.ParamQuery.NSI.FSSPService
{
    public class FSSPResolutionSPIQueryParam : BaseQueryParam
    {
    }
}
