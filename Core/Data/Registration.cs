using System;
using System.Collections.Generic;
using IS.DaldeNia.Platform.Core.Data;

namespace IS.DaldeNia.Core.Data
{
    /// <summary>
    /// A registration of a machine: its plate, owner and documents from OperationDate until
    /// EndDate.
    /// </summary>
    public class CarOperation : InspectorateDomainObject
    {
        public long? Person_Id { get; set; }
        public DateTime OperationDate { get; set; }
        public DateTime? EndDate { get; set; }
        public string SeriaGRZ { get; set; }
        public int? NumberGRZ { get; set; }
        public int? RegionNumberGRZ { get; set; }
        public string IssuedGrz { get; set; }
        public bool IsArchive { get; set; }
        public string CarName { get; set; }
        public string Mark { get; set; }
        public string WorkNumber { get; set; }
        public string EngineNumber { get; set; }
        public string IssuedPsm { get; set; }
        public string PsmSerie { get; set; }
        public int? PsmNumber { get; set; }
        public DateTime? PsmIssueDate { get; set; }
        public string DiscardPsmSerie { get; set; }
        public int? DiscardPsmNumber { get; set; }
        public DateTime? DiscardPsmIssueDate { get; set; }
        public string DiscardPsmIssued { get; set; }
        public string SvrSerie { get; set; }
        public int? SvrNumber { get; set; }
        public DateTime? RegistrationDate { get; set; }
    }

    /// <summary>
    /// A registration as view vwCar shows it; Id is the registration's.
    /// </summary>
    public class CarView
    {
        public long Id { get; set; }
        public long? Person_Id { get; set; }
        public DateTime OperationDate { get; set; }
        public DateTime? EndDate { get; set; }
        public string SeriaGRZ { get; set; }
        public int? NumberGRZ { get; set; }
        public int? RegionNumberGRZ { get; set; }
        public string IssuedGrz { get; set; }
    }

    /// <summary>
    /// A theft of a registered machine.
    /// </summary>
    public class Stealing
    {
        public long Id { get; set; }
        public long? CarOperation_Id { get; set; }
        public string IssuedGrz { get; set; }
        public DateTime DateStealing { get; set; }
    }

    /// <summary>
    /// One import of plate-recognition results from a drone flight.
    /// </summary>
    public class QuadcopterFile : InspectorateDomainObject
    {
        public string Name { get; set; }
        public DateTime? ImportDate { get; set; }
        public DateTime? VideoDate { get; set; }
        public ICollection<QuadcopterCar> QuadcopterCar { get; set; } = new HashSet<QuadcopterCar>();
    }

    /// <summary>
    /// A plate recognised on a drone picture, linked to the registration it belongs to.
    /// </summary>
    public class QuadcopterCar
    {
        public long Id { get; set; }
        public string SeriaGRZ { get; set; }
        public int? NumberGRZ { get; set; }
        public int? RegionNumberGRZ { get; set; }
        public string FullGRZText { get; set; }
        public string UrlPhotocopy { get; set; }
        public DateTime? DistinctionDate { get; set; }
        public long? QuadcopterFile_Id { get; set; }
        public QuadcopterFile QuadcopterFile { get; set; }
        public long? CarOperation_Id { get; set; }
        public CarOperation CarOperation { get; set; }
        public bool? Archive { get; set; }
    }
}
