using System;
using System.Linq;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.DAL.Registration.Interface;
using IS.DaldeNia.Platform.DAL.Common;

namespace IS.DaldeNia.DAL.Registration.Interface
{
    public interface ICarViewDAO
    {
        /// <summary>
        /// The registration with the id if it is in force on the date, else null.
        /// </summary>
        CarView GetByIdAndDate(long id, DateTime date);

        /// <summary>
        /// The registration in force on the date with that plate, the latest one first; null when
        /// there is none.
        /// </summary>
        CarView GetCarViewByGrzAndDate(DateTime date, string seria, int number, int region);
    }
}

namespace IS.DaldeNia.DAL.Registration
{
    public interface ICarConstraintTypeDAO
    {
        /// <summary>
        /// The highest id, or null for an empty table.
        /// </summary>
        long? GetMaxId();
    }

    public class CarConstraintTypeDAO : AbstractDAO<CarConstraintType>, ICarConstraintTypeDAO
    {
        public CarConstraintTypeDAO(UnitOfWorkBase uow) : base(uow) { }

        public long? GetMaxId()
        {
            return Set.Max(x => (long?)x.Id);
        }
    }

    public class CarOperationDAO : AbstractDAO<CarOperation>
    {
        public CarOperationDAO(UnitOfWorkBase uow) : base(uow) { }
    }

    public class CarViewDAO : AbstractDAO<CarView>, ICarViewDAO
    {
        public CarViewDAO(UnitOfWorkBase uow) : base(uow) { }

        private IQueryable<CarView> InForce(DateTime date)
        {
            return Set.Where(x => x.OperationDate <= date && (x.EndDate == null || x.EndDate >= date));
        }

        public CarView GetByIdAndDate(long id, DateTime date)
        {
            return InForce(date).FirstOrDefault(x => x.Id == id);
        }

        public CarView GetCarViewByGrzAndDate(DateTime date, string seria, int number, int region)
        {
            return InForce(date).Where(x => x.SeriaGRZ == seria && x.NumberGRZ == number && x.RegionNumberGRZ == region)
                .OrderByDescending(x => x.OperationDate).FirstOrDefault();
        }
    }
}
