using System.Linq;
using IS.DaldeNia.Platform.Core.Data;

namespace IS.DaldeNia.Platform.DAL.Common
{
    /// <summary>
    /// Region options (RegionOptionValueSet); a missing option reads as empty, and as false.
    /// </summary>
    public class RegionOptionDAO : AbstractDAO<RegionOptionValue>, IGetOption
    {
        public RegionOptionDAO(UnitOfWorkBase uow)
            : base(uow)
        {
        }

        public string GetOptionString(long optionId)
        {
            return Set.Where(x => x.Id == optionId).Select(x => x.ValueData).SingleOrDefault();
        }

        /// <summary>
        /// "1" and "true" (case aside) mean on.
        /// </summary>
        public bool GetOptionBoolean(long optionId)
        {
            var value = GetOptionString(optionId)?.Trim();
            return value == "1" || string.Equals(value, "true", System.StringComparison.OrdinalIgnoreCase);
        }
    }

    /// <summary>
    /// The region options as the web layer reads them.
    /// </summary>
    public class RegionOptionWebDAO : RegionOptionDAO
    {
        public RegionOptionWebDAO(UnitOfWorkBase uow)
            : base(uow)
        {
        }
    }
}
