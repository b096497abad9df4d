/*
 * Builds and saves a Mark's links to an engine model, an origin factory and that factory's
 * certificate from an AddMarkRequest. For each referenced item, the Prepare methods either load an
 * existing record by the id in the request or create, stamp and save a new one, then wrap it in an
 * unsaved link object. FillFromMarkRequest later receives the mark id, sets it on each link, adds
 * the link and saves it. The certificate link needs the factory link, so
 * PrepareMarkOriginFactoryFromRequest must run before the certificate is prepared.
 * IsAccessibleOperationsOnReferences decides from a region option and the inspector's inspectorate
 * whether the references may be edited.
 */
using IS.DaldeNia.BLL.Common.Common;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Core.Data.Consts;
using IS.DaldeNia.Core.Data.Infrastructure.ParamQuery;
using IS.DaldeNia.Core.Data.Infrastructure.ParamQuery.NSI;
using IS.DaldeNia.DAL.Common;
using IS.DaldeNia.DAL.NSI.CarReferences;
using IS.DaldeNia.DAL.Registration;
using IS.DaldeNia.DAL.Stealing;
using IS.DaldeNia.Platform.BLL;
using IS.DaldeNia.Platform.BLL.GetItemStrategy;
using IS.DaldeNia.Platform.BLL.Interface;
using IS.DaldeNia.Platform.Core.Data;
using IS.DaldeNia.Platform.Core.Data.Infrastructure.ParamQuery;
using IS.DaldeNia.Platform.DAL.Common;
using System.Collections.Generic;
using IS.DaldeNia.DAL.NSI;
using System;
using System.Transactions;

namespace IS.DaldeNia.BLL.NSI.CarReferences
{
    public class MarkBLL : BaseBLL<Mark>
    {
        /// <summary>
        /// Both constructors build these two DAOs over the same unit of work that is passed to the
        /// base class.
        /// </summary>
        protected IGetOption regionOptionDAO;
        protected IInspectorDAO inspectorDAO;

        public MarkBLL(List<UserRights> userRights, UnitOfWorkBase uow)
            : base(userRights, uow)
        {
            this.regionOptionDAO = new RegionOptionDAO(uow);
            this.inspectorDAO = new InspectorDAO(uow);
        }
        public MarkBLL(List<UserRights> userRights, UnitOfWorkBase uow, ICheckRightItem checkRightItem)
            : base(userRights, uow, checkRightItem)
        {
            this.regionOptionDAO = new RegionOptionDAO(uow);
            this.inspectorDAO = new InspectorDAO(uow);
        }

        /// <summary>
        /// The certificate is attached to the factory carried by the factory link, so that link
        /// must come from PrepareMarkOriginFactoryFromRequest first.
        /// </summary>
        public MarkOriginFactoryCertificate PrepareMarkOriginFactoryCertificateFromRequest(MarkOriginFactory markOriginFactory, AddMarkRequest request)
        {
            var certificate = this.GetOrCreateCertificate(markOriginFactory.OriginFactory, request);
            // The link takes markOriginFactory.Id as it is at this point.
            // ProcessMarkOriginFactoryCertificateFromRequest later overwrites MarkOriginFactory_Id
            // with the id passed to it.
            return new MarkOriginFactoryCertificate(certificate.Id, markOriginFactory.Id, markOriginFactory, certificate);
        }

        public MarkOriginFactory PrepareMarkOriginFactoryFromRequest(Mark mark, AddMarkRequest request)
        {
            var factory = this.GetOrCreateFactory(request);

            // mark.Id is only a provisional value here. ProcessMarkOriginFactoryFromRequest sets
            // Mark_Id again once the real mark id is known.
            return new MarkOriginFactory(false, factory.Id, mark.Id, factory, mark);
        }
        public MarkEngineModel PrepareMarkEngineModelFromRequest(Mark mark, AddMarkRequest request)
        {
            var engine = this.GetOrCreateEngine(request);

            return new MarkEngineModel(false, engine.Id, mark.Id, engine, mark);
        }

        /// <summary>
        /// A null link is skipped silently, so a request without an engine adds nothing. Otherwise
        /// the link is bound to markId, added and saved at once.
        /// </summary>
        public void ProcessMarkEngineModelFromRequest(MarkEngineModel markEngineModel, long markId)
        {
            if (markEngineModel == null)
            {
                return;
            }

            markEngineModel.Mark_Id = markId;
            this.GetDAOFactory().GetDAO<MarkEngineModelDAO>().Add(markEngineModel);
            this.SaveDAO<MarkEngineModelDAO>();
        }

        /// <summary>
        /// Saves through the unit of work held by the DAO of type T. It is virtual, so a subclass
        /// can change how or whether each step is saved.
        /// </summary>
        protected virtual void SaveDAO<T>()
            where T : AbstractDAO
        {
            GetDAO<T>()._unitOfWork.SaveChanges();
        }
        
        /// <summary>
        /// A null certificate link is skipped. Otherwise it is bound to factoryId, the id of the
        /// factory link, not of the factory itself.
        /// </summary>
        public void ProcessMarkOriginFactoryCertificateFromRequest(MarkOriginFactoryCertificate certificate, long factoryId)
        {
            if (certificate == null)
            {
                return;
            }

            certificate.MarkOriginFactory_Id = factoryId;
            this.GetDAOFactory().GetDAO<MarkOriginFactoryCertificateDAO>().Add(certificate);
            this.SaveDAO<MarkOriginFactoryCertificateDAO>();
        }

        /// <summary>
        /// A null factory link is skipped. Otherwise it is bound to markId, added and saved before
        /// the certificate link is processed.
        /// </summary>
        public void ProcessMarkOriginFactoryFromRequest(MarkOriginFactory factory, long markId)
        {
            if (factory == null)
            {
                return;
            }

            factory.Mark_Id = markId;
            this.GetDAOFactory().GetDAO<MarkOriginFactoryDAO>().Add(factory);
            this.SaveDAO<MarkOriginFactoryDAO>();
        }

        /// <summary>
        /// Order matters: the factory link is added and saved before its Id is read for the
        /// certificate link.
        /// </summary>
        public void FillFromMarkRequest(long markId, MarkEngineModel engine, MarkOriginFactory factory, MarkOriginFactoryCertificate certificate)
        {
            this.ProcessMarkEngineModelFromRequest(engine, markId);
            this.ProcessMarkOriginFactoryFromRequest(factory, markId);

            // Without a factory link there is nothing for the certificate link to point to, so the
            // certificate is dropped even when it is not null.
            if (factory == null)
            {
                return;
            }

            this.ProcessMarkOriginFactoryCertificateFromRequest(certificate, factory.Id);
        }

        /// <summary>
        /// If Certificate_Id is set, the stored certificate is returned and the certificate fields
        /// in the request are ignored.
        /// </summary>
        private Certificate GetOrCreateCertificate(OriginFactory factory, AddMarkRequest request)
        {
            if (request.Certificate_Id != null)
            {
                return this.GetDAOFactory().GetDAO<CertificateDAO>().GetById(request.Certificate_Id.Value);
            }

            var certificate = this.GetDAOFactory().GetDAO<CertificateDAO>().Create();
            certificate.Number = request.CertificateNumber;
            // Missing values get defaults: a request with no issuer and no issue date yields
            // Issued "" and IssueDate DateTime.MinValue.
            certificate.Issued = request.CertificateIssued ?? "";
            certificate.IssueDate = request.CertificateIssueDate ?? DateTime.MinValue;
            certificate.IsActive = true;
            certificate.OriginFactory = factory;
            certificate.Inspectorate_Id = Current.Inspectorate_Id; //ИЗМЕНЕНИЕ ИНСПЕКЦИИ
            // The new certificate is saved here, before any link refers to it.
            this.SaveDAO<CertificateDAO>();
            return certificate;
        }
        
        /// <summary>
        /// An existing factory is chosen by OriginFactory_Id. Otherwise a new active factory is
        /// created from the name and address in the request, tied to the current inspectorate and
        /// saved at once.
        /// </summary>
        private OriginFactory GetOrCreateFactory(AddMarkRequest request)
        {
            if (request.OriginFactory_Id != null)
            {
                return this.GetDAOFactory().GetDAO<OriginFactoryDAO>().GetById(request.OriginFactory_Id.Value);
            }
            
            var factory = this.GetDAOFactory().GetDAO<OriginFactoryDAO>().Create();
            factory.Name = request.OriginFactoryName;
            factory.Address = request.OriginFactoryAdress;
            factory.IsActive = true;
            factory.Inspectorate_Id = Current.Inspectorate_Id; //ИЗМЕНЕНИЕ ИНСПЕКЦИИ
            this.SaveDAO<OriginFactoryDAO>();
            return factory;
        }

        /// <summary>
        /// An existing engine model is chosen by Engine_Id. Otherwise a new active one is created
        /// from the request's name, power and volume fields and saved at once.
        /// </summary>
        private EngineModel GetOrCreateEngine(AddMarkRequest request)
        {
            if (request.Engine_Id != null)
            {
                return this.GetDAOFactory().GetDAO<EngineModelDAO>().GetById(request.Engine_Id.Value);
            }

            var engine = this.GetDAO<EngineModelDAO>().Create();
            engine.Name = request.EngineName;
            engine.EnginePowerKW = request.EnginePowerKW;
            engine.EnginePowerLS = request.EnginePowerLS;
            engine.EngineVolume = request.EngineVolume;
            engine.IsActive = true;
            engine.Inspectorate_Id = Current.Inspectorate_Id; //ИЗМЕНЕНИЕ ИНСПЕКЦИИ
            this.SaveDAO<EngineModelDAO>();
            return engine;
        }

        /// <summary>
        /// Returns true when the centralized-reference option is off. When it is on, only an
        /// inspector whose inspectorate has Code 0 gets true.
        /// </summary>
        public bool IsAccessibleOperationsOnReferences(long inspector_Id)
        {
            if (regionOptionDAO.GetOptionBoolean(OriginFactoryBLL.IsCentralizedMarkReferenceOptionId))
            {

                // The inspectorate is looked up only when the option is on.
                var inspector = inspectorDAO.GetInspectorateByInspectorId(inspector_Id);
                //Если опция включена и используется центральный справочник, то только центр может редактировать
                if (inspector.Code != 0)
                {
                    return false;
                }
            }
            return true;
        }
    }
}
