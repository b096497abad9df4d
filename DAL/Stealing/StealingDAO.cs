/*
 * Finds the thefts linked to a registration and groups them by registration: StealingDAO filters
 * its set in the database, and each group becomes a StealingCarInfo.
 */
using System.Collections.Generic;
using System.Linq;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.DAL.Stealing.Infrastructure;
using IS.DaldeNia.DAL.Stealing.Interface;
using IS.DaldeNia.Platform.DAL.Common;

namespace IS.DaldeNia.DAL.Stealing.Infrastructure
{
    /// <summary>
    /// The thefts recorded for one registration.
    /// </summary>
    public class StealingCarInfo
    {
        public long? CarOperation_Id { get; set; }
        public List<Core.Data.Stealing> StealingList { get; set; }
    }
}

namespace IS.DaldeNia.DAL.Stealing.Interface
{
    public interface IStealingDAO
    {
        /// <summary>
        /// The thefts of the registration, with isSearchByGrz also those recorded for its plate,
        /// grouped by registration.
        /// </summary>
        List<StealingCarInfo> GetStealingByCarView(CarView carView, bool isSearchByGrz);
    }
}

namespace IS.DaldeNia.DAL.Stealing
{
    public class StealingDAO : AbstractDAO<Core.Data.Stealing>, IStealingDAO
    {
        public StealingDAO(UnitOfWorkBase uow) : base(uow) { }

        public List<StealingCarInfo> GetStealingByCarView(CarView carView, bool isSearchByGrz)
        {
            // Without isSearchByGrz, grz stays null, so the plate test in the filter is false and
            // only rows whose CarOperation_Id equals the registration's Id match.
            var grz = isSearchByGrz ? carView.IssuedGrz : null;
            // Rows matched only by plate keep their own CarOperation_Id, which may be null, so the
            // result can hold several groups, one of them keyed null. Grouping runs in memory
            // after ToList.
            return Set.Where(x => x.CarOperation_Id == carView.Id || (grz != null && x.IssuedGrz == grz)).ToList()
                .GroupBy(x => x.CarOperation_Id)
                .Select(x => new StealingCarInfo { CarOperation_Id = x.Key, StealingList = x.ToList() })
                .ToList();
        }
    }
}
