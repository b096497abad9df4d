/*
 * Data access objects for five reference entities. Each one only passes the caller's unit of work
 * to AbstractDAO, so all queries, filtering and saving come from the base class and run on that
 * unit's context.
 */
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Platform.DAL.Common;

namespace IS.DaldeNia.DAL.NSI.CarReferences
{
    public class CertificateDAO : AbstractDAO<Certificate>
    {
        /// <summary>
        /// DAOs built on the same unit of work share its context, so changes made through any of
        /// them are saved together.
        /// </summary>
        public CertificateDAO(UnitOfWorkBase uow) : base(uow) { }
    }

    public class EngineModelDAO : AbstractDAO<EngineModel>
    {
        public EngineModelDAO(UnitOfWorkBase uow) : base(uow) { }
    }

    public class MarkEngineModelDAO : AbstractDAO<MarkEngineModel>
    {
        public MarkEngineModelDAO(UnitOfWorkBase uow) : base(uow) { }
    }

    public class MarkOriginFactoryDAO : AbstractDAO<MarkOriginFactory>
    {
        public MarkOriginFactoryDAO(UnitOfWorkBase uow) : base(uow) { }
    }

    public class MarkOriginFactoryCertificateDAO : AbstractDAO<MarkOriginFactoryCertificate>
    {
        public MarkOriginFactoryCertificateDAO(UnitOfWorkBase uow) : base(uow) { }
    }
}
