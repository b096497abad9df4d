/*
 * Declares DAO interfaces for quadcopter cars and files, each combining IAbstractDAO with
 * IAbstractGetAllDAO. Both are implemented on AbstractDAO, which supplies every member; the
 * classes only pass the unit of work on.
 */
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Platform.DAL.Common;

namespace IS.DaldeNia.DAL.NSI.Interface
{
    public interface IQuadcopterCarDAO : IAbstractDAO<QuadcopterCar>, IAbstractGetAllDAO
    {
    }

    public interface IQuadcopterFileDAO : IAbstractDAO<QuadcopterFile>, IAbstractGetAllDAO
    {
    }
}

namespace IS.DaldeNia.DAL.NSI
{
    public class QuadcopterCarDAO : AbstractDAO<QuadcopterCar>, Interface.IQuadcopterCarDAO
    {
        public QuadcopterCarDAO(UnitOfWorkBase uow) : base(uow) { }
    }

    public class QuadcopterFileDAO : AbstractDAO<QuadcopterFile>, Interface.IQuadcopterFileDAO
    {
        public QuadcopterFileDAO(UnitOfWorkBase uow) : base(uow) { }
    }
}
