/*
 * Exports self-propelled vehicle records as CSV, one line per non-archived car joined to its owner
 * in vwPersonCommon, ordered by owner number. GetSqlQuery takes the passport fields from either
 * the issued or the discarded passport columns. WriteData writes the header and the lines while
 * adding each OwnerId to OwnerIds, a set of the kind
 * PersonGoldenRecordDataWriter.AddData(StreamWriter, HashSet<long>) takes.
 */
using IS.DaldeNia.Core.Data.Service.GoldenRecordRegister;
using IS.DaldeNia.Platform.DAL.Common;
using System.Collections.Generic;
using System.IO;

namespace IS.DaldeNia.BLL.NSI.Service.GoldenRecordRegister
{
    public class VehicleGoldenRecordDataWriter : AbstractGoldenRecordDataWriter<Vehicle>
    {
        protected override string ErrorMessage
        {
            get { return "Ошибка при записи данных по самоходным машинам лиц в поток."; }
        }

        public VehicleGoldenRecordDataWriter(UnitOfWorkBase uow)
            : base(uow)
        {
        }
        /// <summary>
        /// WriteData fills this set and nothing here clears it, so ids build up over repeated
        /// calls; each owner is held once however many cars they have.
        /// </summary>
        public HashSet<long> OwnerIds { get; private set; } = new HashSet<long>();

        /// <summary>
        /// No required-field check is made for vehicles.
        /// </summary>
        protected override void CheckRequeredFields(Vehicle item)
        {
        }

        protected override string GetDataHeader()
        {
            // 24 columns, matching placeholders {0} to {23} in WriteData.
            return "ownerId,vehicleName,vehicleBrand,vehicleProductNumber,vehicleEngineNumber,vehiclePassportSerial,vehiclePassportNumber,vehiclePassportIssueDate,vehiclePassportIssueOrg,vehicleRegDocumentSerial,vehicleRegDocumentNumber,vehicleRegDocumentIssueOrg,vehicleRegistrationDate,vehicleRegistrationNumber,vehicleOwnerLastName,vehicleOwnerFirstName,vehicleOwnerMiddleName,vehicleOwnerOrgName,vehicleOwnerINN,vehicleOwnerPersonId,vehicleOwnershipDocumentSerial,vehicleOwnershipDocumentNumber,vehicleOwnershipDocumentIssueDate,vehicleOwnershipDocumentIssueOrg";
        }

        /// <summary>
        /// Passport and registration-document numbers are left-padded to six digits, so PsmNumber
        /// 78 becomes '000078'. ISNULL turns a null number, whose concatenation yields NULL, into
        /// an empty string.
        /// </summary>
        protected override string GetSqlQuery()
        {    
                // All four passport columns test IssuedPsm the same way, so serial, number, date
                // and issuing body come from one source: the Psm columns when IssuedPsm is set,
                // the DiscardPsm ones otherwise. VehicleOwnerOrgName is filled only for owners
                // with PersonGroup_Id = 2, VehicleOwnerPersonId repeats PersonNumber, and the four
                // ownership-document columns are selected as NULL.
                return "SELECT PersonNumber AS OwnerId, " +
                       "CarName AS VehicleName, " +
                       "Mark AS VehicleBrand, " +
                       "WorkNumber AS VehicleProductNumber, " +
                       "EngineNumber AS VehicleEngineNumber, " +
                       "(CASE WHEN IssuedPsm IS NOT NULL THEN " +
                           "PsmSerie " +
                        "ELSE " +
                           "DiscardPsmSerie END) " +
                       "AS VehiclePassportSerial, " +
                       "(CASE WHEN IssuedPsm IS NOT NULL THEN " +
                           "ISNULL(SUBSTRING('000000', 1, 6 - LEN(SUBSTRING(CAST(c.PsmNumber AS VARCHAR), 1, 6)))+CAST(c.PsmNumber  AS VARCHAR),'') " +
                       "ELSE " +
                           "ISNULL(SUBSTRING('000000', 1, 6 - LEN(SUBSTRING(CAST(c.DiscardPsmNumber AS VARCHAR), 1, 6))) + CAST(c.DiscardPsmNumber AS VARCHAR),'') END) " +
                       "AS VehiclePassportNumber, " +
                       "(CASE WHEN IssuedPsm IS NOT NULL THEN " +
                           "CAST(PsmIssueDate AS date) " +
                       "ELSE DiscardPsmIssueDate END) " +
                       "AS VehiclePassportIssueDate, " +
                       "(CASE WHEN IssuedPsm IS NOT NULL THEN " +
                           "InspectorateName " +
                       "ELSE DiscardPsmIssued END) " +
                       "AS VehiclePassportIssueOrg, " +
                       "SvrSerie AS VehicleRegDocumentSerial, " +
                       "ISNULL(SUBSTRING('000000', 1, 6 - LEN(SUBSTRING(CAST(c.SvrNumber AS VARCHAR), 1, 6))) + CAST(c.SvrNumber  AS VARCHAR),'') AS VehicleRegDocumentNumber, " +
                       "InspectorateName AS VehicleRegDocumentIssueOrg, " +
                       "CAST(c.RegistrationDate AS date) AS VehicleRegistrationDate, " +
                       "IssuedGrz AS VehicleRegistrationNumber, " +
                       "p.Surname AS VehicleOwnerLastName, " +
                       "p.Firstname AS VehicleOwnerFirstName, " +
                       "p.Middlename AS VehicleOwnerMiddleName, " +
                       "CASE WHEN p.PersonGroup_Id = 2 THEN p.Name ELSE NULL END AS VehicleOwnerOrgName, " +
                       "p.Inn AS VehicleOwnerINN, " +
                       "PersonNumber AS VehicleOwnerPersonId, " +
                       "NULL AS VehicleOwnershipDocumentSerial, " +
                       "NULL AS VehicleOwnershipDocumentNumber, " +
                       "NULL AS VehicleOwnershipDocumentIssueDate, " +
                       "NULL AS VehicleOwnershipDocumentIssueOrg " +
                       "FROM vwCar c " +
                       "JOIN vwPersonCommon p" +
                       "    ON c.Person_Id = p.Id " +
                       "WHERE IsArchive = 0 " +
                       "ORDER BY PersonNumber";
        }

        /// <summary>
        /// Writes the header once, then one line per item in list order; an empty list yields only
        /// the header.
        /// </summary>
        protected override void WriteData(StreamWriter sw, List<Vehicle> items)
        {
            sw.WriteLine(GetDataHeader());
            string text = string.Empty;
            foreach (var item in items)
            {
                PrepareItem(item);
                OwnerIds.Add(item.OwnerId);
                // Dates print as yyyy-MM-dd at {7}, {12} and {22}, and null arguments as empty
                // fields. The owner INN goes through HandleDigitalString, as the person INN does
                // in PersonGoldenRecordDataWriter.
                text =
                    string.Format(
                        "{0},{1},{2},{3},{4},{5},{6}," +
                        "{7:yyyy-MM-dd},{8},{9},{10},{11}," +
                        "{12:yyyy-MM-dd},{13},{14},{15},{16},{17}," +
                        "{18},{19},{20},{21},{22:yyyy-MM-dd},{23}",
                        item.OwnerId, item.VehicleName, item.VehicleBrand, item.VehicleProductNumber, item.VehicleEngineNumber, item.VehiclePassportSerial, item.VehiclePassportNumber,
                        item.VehiclePassportIssueDate, item.VehiclePassportIssueOrg, item.VehicleRegDocumentSerial, item.VehicleRegDocumentNumber, item.VehicleRegDocumentIssueOrg,
                        item.VehicleRegistrationDate, item.VehicleRegistrationNumber, item.VehicleOwnerLastName, item.VehicleOwnerFirstName, item.VehicleOwnerMiddleName, item.VehicleOwnerOrgName,
                        HandleDigitalString(item.VehicleOwnerINN), item.VehicleOwnerPersonId, item.VehicleOwnershipDocumentSerial, item.VehicleOwnershipDocumentNumber, item.VehicleOwnershipDocumentIssueDate, item.VehicleOwnershipDocumentIssueOrg);

                sw.WriteLine(text);
            }
        }

    }
}
