/*
 * Entity types for the reference of machine marks and the requests that extend it. AddMarkRequest
 * carries, flat, the mark, engine, factory and certificate data of one request, beside ids of
 * engine, certificate and factory records. Mark, EngineModel, OriginFactory and Certificate are
 * the reference records. MarkEngineModel and MarkOriginFactory link a mark to engines and to
 * factories, and MarkOriginFactoryCertificate attaches a certificate to a mark-factory link rather
 * than to the mark alone. The context maps each *_Id here as the foreign key of its navigation.
 */
using System;
using IS.DaldeNia.Platform.Core.Data;

namespace IS.DaldeNia.Core.Data
{
    /// <summary>
    /// A request to add a new mark of machine to the reference, with its engine, factory and
    /// certificate data.
    /// </summary>
    public class AddMarkRequest
    {
        public long Id { get; set; }
        public string Name { get; set; }
        public string CarName { get; set; }
        public string CertificateURL { get; set; }
        public long? MoverType_Id { get; set; }
        public decimal? Mass { get; set; }
        public decimal? MaxSpeed { get; set; }
        public decimal? Length { get; set; }
        public decimal? Width { get; set; }
        public decimal? Height { get; set; }
        public long? Engine_Id { get; set; }
        public string EngineName { get; set; }
        public long? EngineType_Id { get; set; }
        public EngineType EngineType { get; set; }
        /// <summary>
        /// Power is kept in two fields; nothing here derives one from the other, so each must be
        /// set on its own.
        /// </summary>
        public decimal? EnginePowerKW { get; set; }
        public decimal? EnginePowerLS { get; set; }
        public int? EngineVolume { get; set; }
        public long? Certificate_Id { get; set; }
        /// <summary>
        /// Nullable, so an unanswered request (null) differs from one stating false.
        /// </summary>
        public bool? IsCertificateAbsent { get; set; }
        public string CertificateNumber { get; set; }
        public string CertificateIssued { get; set; }
        public DateTime? CertificateIssueDate { get; set; }
        public long? OriginFactory_Id { get; set; }
        public string OriginFactoryName { get; set; }
        public string OriginFactoryAdress { get; set; }
    }

    /// <summary>
    /// A request as listed; RequestInspectorate is the id of the inspectorate that sent it.
    /// </summary>
    public class AddMarkRequestView
    {
        public long Id { get; set; }
        /// <summary>
        /// A plain id with no navigation property, so the inspectorate is not loaded with the row.
        /// </summary>
        public long RequestInspectorate { get; set; }
    }

    public class EngineType
    {
        public long Id { get; set; }
        public string Name { get; set; }
    }

    public class Mark : InspectorateDomainObject
    {
        public string Name { get; set; }
    }

    public class EngineModel : InspectorateDomainObject
    {
        public string Name { get; set; }
        public decimal? EnginePowerKW { get; set; }
        public decimal? EnginePowerLS { get; set; }
        public int? EngineVolume { get; set; }
        public bool IsActive { get; set; }
    }

    public class OriginFactory : InspectorateDomainObject
    {
        public string Name { get; set; }
        public string Address { get; set; }
        public bool IsActive { get; set; }
    }

    public class Certificate : InspectorateDomainObject
    {
        public string Number { get; set; }
        public string Issued { get; set; }
        /// <summary>
        /// Not nullable, unlike AddMarkRequest.CertificateIssueDate, so a request whose date is
        /// null needs a value chosen before a Certificate can be built from it.
        /// </summary>
        public DateTime IssueDate { get; set; }
        public bool IsActive { get; set; }
        public string URL { get; set; }
        /// <summary>
        /// A certificate can name its factory here and also be tied to a mark-factory pair through
        /// MarkOriginFactoryCertificate; the two links are kept separately.
        /// </summary>
        public long? OriginFactory_Id { get; set; }
        public OriginFactory OriginFactory { get; set; }
    }

    public class MarkEngineModel
    {
        /// <summary>
        /// Lets the link be created empty and filled through its setters.
        /// </summary>
        public MarkEngineModel()
        {
        }

        /// <summary>
        /// Sets ids and navigation objects together; it does not check that engineModel_Id equals
        /// engineModel.Id, so the caller must pass matching pairs.
        /// </summary>
        public MarkEngineModel(bool isMain, long engineModel_Id, long mark_Id, EngineModel engineModel, Mark mark)
        {
            IsMain = isMain;
            EngineModel_Id = engineModel_Id;
            Mark_Id = mark_Id;
            EngineModel = engineModel;
            Mark = mark;
        }

        public long Id { get; set; }
        /// <summary>
        /// Flags a link as the main one; this type does not limit how many links of one mark carry
        /// it.
        /// </summary>
        public bool IsMain { get; set; }
        public long EngineModel_Id { get; set; }
        public EngineModel EngineModel { get; set; }
        public long Mark_Id { get; set; }
        public Mark Mark { get; set; }
    }

    public class MarkOriginFactory
    {
        public MarkOriginFactory()
        {
        }

        public MarkOriginFactory(bool isMain, long originFactory_Id, long mark_Id, OriginFactory originFactory, Mark mark)
        {
            IsMain = isMain;
            OriginFactory_Id = originFactory_Id;
            Mark_Id = mark_Id;
            OriginFactory = originFactory;
            Mark = mark;
        }

        public long Id { get; set; }
        public bool IsMain { get; set; }
        public long OriginFactory_Id { get; set; }
        public OriginFactory OriginFactory { get; set; }
        public long Mark_Id { get; set; }
        public Mark Mark { get; set; }
    }

    public class MarkOriginFactoryCertificate
    {
        public MarkOriginFactoryCertificate()
        {
        }

        /// <summary>
        /// Unlike the other two links, it has no IsMain flag.
        /// </summary>
        public MarkOriginFactoryCertificate(long certificate_Id, long markOriginFactory_Id, MarkOriginFactory markOriginFactory, Certificate certificate)
        {
            Certificate_Id = certificate_Id;
            MarkOriginFactory_Id = markOriginFactory_Id;
            MarkOriginFactory = markOriginFactory;
            Certificate = certificate;
        }

        public long Id { get; set; }
        public long Certificate_Id { get; set; }
        public Certificate Certificate { get; set; }
        public long MarkOriginFactory_Id { get; set; }
        public MarkOriginFactory MarkOriginFactory { get; set; }
    }
}
