using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using IS.DaldeNia.Platform.Core.Data;

namespace IS.DaldeNia.Core.Data
{
    public class Abbreviation
    {
        public long Id { get; set; }
        [Required]
        public string Name { get; set; }
        public string FullName { get; set; }
    }

    public class CityDistrict
    {
        public long Id { get; set; }
        [Required]
        public string Name { get; set; }
    }

    public class RuralSettlement
    {
        public long Id { get; set; }
        [Required]
        public string Name { get; set; }
    }

    /// <summary>
    /// A type of restriction on registration actions; its id is given as max + 1, not by the database.
    /// </summary>
    public class CarConstraintType
    {
        public long Id { get; set; }
        [Required]
        public string Name { get; set; }
    }

    public class IdentityDocumentType
    {
        public long Id { get; set; }
        public int Code { get; set; }
        public string Name { get; set; }
    }

    /// <summary>
    /// A day of the business calendar; DayTypeId 1 is a working day, 3 a shortened one.
    /// </summary>
    public class BusinessCalendar
    {
        public long Id { get; set; }
        public DateTime Date { get; set; }
        public int DayTypeId { get; set; }
    }

    public class AutoCompleteType
    {
        public long Id { get; set; }
        public string Code { get; set; }
        public string Title { get; set; }
    }

    /// <summary>
    /// A value offered for a field; with no inspector it is shared by all.
    /// </summary>
    public class AutoComplete
    {
        public long Id { get; set; }
        public long? Inspector_Id { get; set; }
        public Inspector Inspector { get; set; }
        public long? AutoCompleteType_Id { get; set; }
        public AutoCompleteType AutoCompleteType { get; set; }
        public string ValueData { get; set; }
    }

    public class QRCode : InspectorateDomainObject
    {
        public string Code { get; set; }
        public string Description { get; set; }
    }

    /// <summary>
    /// A road accident with a self-propelled machine.
    /// </summary>
    public class Accident : InspectorateDomainObject
    {
        public int Number { get; set; }
        public DateTime Date { get; set; }
        public long? AccidentType_Id { get; set; }
        public string GRZ { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// Worked out from GRZ whenever the accident is read or edited; not stored.
        /// </summary>
        [NotMapped]
        public bool IsNotStandardGrz { get; set; }
    }

    /// <summary>
    /// A data import job of an inspector.
    /// </summary>
    public class ImportData
    {
        public long Id { get; set; }
        public DateTime CreateDate { get; set; }
        public DateTime LastCheckDate { get; set; }
        public long? Inspector_Id { get; set; }
        public Inspector Inspector { get; set; }
        public Guid IdImportForUser { get; set; }
        public byte Status { get; set; }
        public string Type { get; set; }
    }

    /// <summary>
    /// A request to the bailiff service (ФССП).
    /// </summary>
    public class FSSPRequest : InspectorateDomainObject
    {
        public DateTime DateOfRequest { get; set; }
        public string DebtorName { get; set; }
    }

    public class FSSPRequestService : InspectorateDomainObject
    {
        public DateTime OperationDate { get; set; }
        public string RequestNumber { get; set; }
    }

    /// <summary>
    /// A bailiff's resolution; its id is stored as id_spi.
    /// </summary>
    public class FSSPResolutionSPI
    {
        public long Id { get; set; }
        public string Name { get; set; }
    }
}
