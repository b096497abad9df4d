/*
 * Flat row shapes for an export of persons with their vehicles, licences and relations. Person is
 * the person's own row. Vehicle, License and Relation each carry an OwnerId by which many of their
 * rows group under one owner. They hold only strings, numbers and dates with no navigation
 * properties, so a row is complete as it stands and nothing is loaded through it.
 */
using System;

namespace IS.DaldeNia.Core.Data.Service.GoldenRecordRegister
{
    /// <summary>
    /// A row of the owners' vehicles export.
    /// </summary>
    public class Vehicle
    {
        /// <summary>
        /// A long that cannot be null, so a row with no owner set exports 0.
        /// </summary>
        public long OwnerId { get; set; }
        public string VehicleName { get; set; }
        public string VehicleBrand { get; set; }
        public string VehicleProductNumber { get; set; }
        public string VehicleEngineNumber { get; set; }
        public string VehiclePassportSerial { get; set; }
        public string VehiclePassportNumber { get; set; }
        /// <summary>
        /// Nullable dates leave an unknown date empty; a plain DateTime would export its minimum
        /// value instead.
        /// </summary>
        public DateTime? VehiclePassportIssueDate { get; set; }
        public string VehiclePassportIssueOrg { get; set; }
        public string VehicleRegDocumentSerial { get; set; }
        public string VehicleRegDocumentNumber { get; set; }
        public string VehicleRegDocumentIssueOrg { get; set; }
        public DateTime? VehicleRegistrationDate { get; set; }
        /// <summary>
        /// One string, whereas CarOperation keeps series, number and region apart, so those parts
        /// have to be joined when a row is filled.
        /// </summary>
        public string VehicleRegistrationNumber { get; set; }
        public string VehicleOwnerLastName { get; set; }
        public string VehicleOwnerFirstName { get; set; }
        public string VehicleOwnerMiddleName { get; set; }
        public string VehicleOwnerOrgName { get; set; }
        public string VehicleOwnerINN { get; set; }
        /// <summary>
        /// Not nullable either: an owner without a person id gives 0.
        /// </summary>
        public long VehicleOwnerPersonId { get; set; }
        public string VehicleOwnershipDocumentSerial { get; set; }
        public string VehicleOwnershipDocumentNumber { get; set; }
        public DateTime? VehicleOwnershipDocumentIssueDate { get; set; }
        public string VehicleOwnershipDocumentIssueOrg { get; set; }
    }

    /// <summary>
    /// A row of the owners' licences export.
    /// </summary>
    public class License
    {
        public long OwnerId { get; set; }
        /// <summary>
        /// Two document groups share one row, the operator certificate first and the driver's
        /// licence second; either may stay empty.
        /// </summary>
        public string OperatorCertificateCategory { get; set; }
        public string OperatorCertificateSerial { get; set; }
        public string OperatorCertificateNumber { get; set; }
        public DateTime? OperatorCertificateIssueDate { get; set; }
        public string OperatorCertificateIssueOrg { get; set; }
        public string DriversLicenseCategory { get; set; }
        public string DriversLicenseSerial { get; set; }
        public string DriversLicenseNumber { get; set; }
        public DateTime? DriversLicenseIssueDate { get; set; }
        public string DriversLicenseIssueOrg { get; set; }
    }

    /// <summary>
    /// A row of the persons export; Id holds the person number.
    /// </summary>
    public class Person
    {
        public long Id { get; set; }
        public string RLDDID { get; set; }
        public string LastName { get; set; }
        public string FirstName { get; set; }
        public string MiddleName { get; set; }
        public DateTime? BirthDate { get; set; }
        public string BirthPlace { get; set; }
        /// <summary>
        /// An int that cannot be null, unlike PhysicalPerson.Sex, so a person with no sex recorded
        /// exports 0 unless another value is set, and 0 is the value PhysicalPerson uses for a
        /// woman.
        /// </summary>
        public int Gender { get; set; }
        public string Citizenship { get; set; }
        public string NoCitizenship { get; set; }
        public string ESIAId { get; set; }
        public string ESIAAssuranceLevel { get; set; }
        public string PersonSnils { get; set; }
        public string PersonInn { get; set; }
        public string PersonMobile { get; set; }
        public string PersonPhone { get; set; }
        public string PersonEmail { get; set; }
        public int? IdentityDocument { get; set; }
        public string IdentityDocumentSerial { get; set; }
        public string IdentityDocumentNumber { get; set; }
        public DateTime? IdentityDocumentIssueDate { get; set; }
        public string IdentityDocumentIssuePlace { get; set; }
        public string IdentityDocumentIssuePlaceCode { get; set; }
        /// <summary>
        /// Registration and location addresses each have a country, a region, two codes and a free
        /// text; they may hold different places.
        /// </summary>
        public string RegistrationAddressCountry { get; set; }
        public string RegistrationAddressRegion { get; set; }
        public string RegistrationAddressKladrCode { get; set; }
        public string RegistrationAddressFiasCode { get; set; }
        public string RegistrationAddressString { get; set; }
        public string LocationAddressCountry { get; set; }
        public string LocationAddressRegion { get; set; }
        public string LocationAddressKladrCode { get; set; }
        public string LocationAddressFiasCode { get; set; }
        public string LocationAddressString { get; set; }
    }

    /// <summary>
    /// A row of the owners' relations export.
    /// </summary>
    public class Relation
    {
        public long OwnerId { get; set; }
        public DateTime? RelationDate { get; set; }
        public string RelationType { get; set; }
        /// <summary>
        /// A string, while Person.Id is a long, so matching it against Person.Id needs a
        /// conversion.
        /// </summary>
        public string RelatedPersonId { get; set; }
        public string RelationDocument { get; set; }
        public string RelationDocumentSerial { get; set; }
        public string RelationDocumentNumber { get; set; }
        public DateTime? RelationDocumentIssueDate { get; set; }
        public string RelationDocumentIssuePlace { get; set; }
        /// <summary>
        /// Kept apart from RelationDate, so one may be set without the other.
        /// </summary>
        public DateTime? RelationCreateDate { get; set; }
        public string RelatedPersonLastName { get; set; }
        public string RelatedPersonFirstName { get; set; }
        public string RelatedPersonMiddleName { get; set; }
        public DateTime? RelatedPersonBirthDate { get; set; }
        public string RelatedPersonSnils { get; set; }
        /// <summary>
        /// The related person's document is a string here, unlike Person.IdentityDocument, which is
        /// a nullable int.
        /// </summary>
        public string RelatedPersonIdentityDocument { get; set; }
        public string RelatedPersonIdentityDocumentSerial { get; set; }
        public string RelatedPersonIdentityDocumentNumber { get; set; }
        public DateTime? RelatedPersonIdentityDocumentIssueDate { get; set; }
        public string RelatedPersonIdentityDocumentIssuePlace { get; set; }
        public string RelatedPersonIdentityDocumentIssuePlaceCode { get; set; }
    }
}
