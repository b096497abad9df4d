/*
 * Exports person records as CSV. WriteData writes the header and one line per item, and each
 * written person's Id goes into Ids. The rows come from GetSqlQuery, whose WHERE clause is the
 * qeryCondition field, which by default selects active persons with PersonGroup_Id = 1. The public
 * AddData(StreamWriter, HashSet<long>) then appends, with no header, persons whose numbers are in
 * a given owner set but not yet in Ids, by switching qeryCondition to an IN list and calling
 * GetData. It relies on running after WriteData on the same instance; on a fresh instance Ids is
 * empty and every owner number is queried.
 */
using IS.DaldeNia.Core.Data.Service.GoldenRecordRegister;
using IS.DaldeNia.Platform.DAL.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace IS.DaldeNia.BLL.NSI.Service.GoldenRecordRegister
{
    public class PersonGoldenRecordDataWriter : AbstractGoldenRecordDataWriter<Person>
    {

        protected override string ErrorMessage
        {
            get { return "Ошибка при записи данных по лицу в поток."; }
        }
        /// <summary>
        /// Holds every Id written by AddData(StreamWriter, List&lt;Person&gt;), reached through
        /// either entry point, so a later owner-set call skips persons already in the output.
        /// </summary>
        protected HashSet<long> Ids = new HashSet<long>();

        /// <summary>
        /// Raw SQL text placed after WHERE in GetSqlQuery; AddData(StreamWriter,
        /// HashSet&lt;long&gt;) swaps it for a Number IN list while it runs.
        /// </summary>
        protected string qeryCondition = "IsActive = 1 AND PersonGroup_Id = 1";

        public PersonGoldenRecordDataWriter(UnitOfWorkBase uow)
            : base(uow)
        {
        }

        /// <summary>
        /// Both missing-name messages are gathered before the throw, so an item lacking both first
        /// and last name reports both at once; the middle name is not checked.
        /// </summary>
        protected override void CheckRequeredFields(Person item)
        {
            string validateMessage = string.Empty;
            if (string.IsNullOrEmpty(item.FirstName))
            {
                validateMessage += "Отсутствует ниформация по имени лица. " + Environment.NewLine;
            }
            if (string.IsNullOrEmpty(item.LastName))
            {
                validateMessage += "Отсутствует ниформация по фамилии лица. " + Environment.NewLine;
            }

            if (!string.IsNullOrEmpty(validateMessage))
            {
                throw new Exception(validateMessage);
            }
        }

        protected override string GetDataHeader()
        {
            // 33 columns, matching placeholders {0} to {32} in AddData; the two orders must stay
            // in step.
            return "id,rlddId,lastName,firstName,middleName,birthDate,birthPlace,gender,citizenship,noCitizenship,esiaId,esiaAssuranceLevel,personSnils,personInn,personMobile,personPhone,personEmail,identityDocument,identityDocumentSerial,identityDocumentNumber,identityDocumentIssueDate,identityDocumentIssuePlace,identityDocumentIssuePlaceCode,registrationAddressCountry,registrationAddressRegion,registrationAddressKladrCode,registrationAddressFiasCode,registrationAddressString,locationAddressCountry,locationAddressRegion,locationAddressKladrCode,locationAddressFiasCode,locationAddressString";
        }

        /// <summary>
        /// Sex 0 becomes gender 2, and every other value, NULL included, becomes 1, since a NULL
        /// comparison is not true. Snils has its spaces and hyphens stripped, so '123-456-789 01'
        /// becomes '12345678901'.
        /// </summary>
        protected override string GetSqlQuery()
        {  
            // Document type codes in the list pass through, any other non-null code becomes 91,
            // and a null code stays null. Only type 21 with a 12-character number is split: '45 06
            // 123456' gives serial '45 06' from characters 1 to 5 and number '123456' from
            // characters 7 to 12, skipping character 6. Other documents get a null serial and
            // number.
            return "SELECT Number AS Id, " +
                          "Surname AS LastName, " +
                          "Firstname AS FirstName, " +
                          "Middlename AS MiddleName, " +
                          "BirthDate AS BirthDate, " +
                          "BirthPlace AS BirthPlace, " +
                          "CASE WHEN Sex = 0 THEN 2 ELSE 1 END AS Gender, " +
                          "CitizenshipCode AS Citizenship, " +
                          "REPLACE(REPLACE(Snils,' ','') , '-' , '') AS PersonSnils, " +
                          "inn AS PersonInn, " +
                          "PhoneNumber AS PersonPhone, " +
                          "Email AS PersonEmail, " +
                          "CASE WHEN IdentityDocumentTypeCode IS NULL THEN NULL WHEN IdentityDocumentTypeCode IN (21, 01, 22, 09, 24, 27, 14, 03, 23, 99, 05, 10, 91, 15, 62, 13, 11, 18) THEN IdentityDocumentTypeCode ELSE 91 END AS IdentityDocument, " +
                          "CASE WHEN IdentityDocumentTypeCode = 21 AND LEN(IdentityDocumentNumber) = 12 THEN SUBSTRING(IdentityDocumentNumber, 1, 5) ELSE NULL END AS IdentityDocumentSerial, " +
                          "CASE WHEN IdentityDocumentTypeCode = 21 AND LEN(IdentityDocumentNumber) = 12 THEN SUBSTRING(IdentityDocumentNumber, 7, 6) ELSE NULL END AS IdentityDocumentNumber, " +
                          "IdentityDocumentIssued AS IdentityDocumentIssuePlace, " +
                          "IdentityDocumentIssueDate AS IdentityDocumentIssueDate, " +
                          "IdentityDocumentIssuedCode AS IdentityDocumentIssuePlaceCode, " +
                          "Region AS RegistrationAddressRegion, " +
                          "Address AS RegistrationAddressString" +
                    " FROM vwPersonCommon " +
                    " WHERE " + qeryCondition +
                    " ORDER BY Number";
        }

        protected override void WriteData(StreamWriter sw, List<Person> items)
        {
            AddHeader(sw);
            AddData(sw, items);
        }

        protected void AddHeader(StreamWriter sw)
        {
            sw.WriteLine(GetDataHeader());
        }

        protected void AddData(StreamWriter sw, List<Person> items)
        {
            string text = string.Empty;
            foreach (var item in items)
            {
                PrepareItem(item);
                Ids.Add(item.Id);

                // IdentityDocument is padded to two digits, so code 1 is written as '01', and a
                // null code stays an empty field through the ?. operator. Both dates use
                // yyyy-MM-dd.
                text =
                    string.Format(
                        "{0},{1},{2},{3},{4},{5:yyyy-MM-dd},{6},{7},{8}," +
                        "{9},{10},{11},{12},{13},{14},{15},{16}," +
                        "{17},{18},{19},{20:yyyy-MM-dd},{21},{22}," +
                        "{23},{24},{25},{26},{27}," +
                        "{28},{29},{30},{31},{32}",
                        item.Id, item.RLDDID, item.LastName, item.FirstName, item.MiddleName, item.BirthDate, item.BirthPlace, item.Gender, item.Citizenship,
                        item.NoCitizenship, item.ESIAId, item.ESIAAssuranceLevel, item.PersonSnils, HandleDigitalString(item.PersonInn), item.PersonMobile, item.PersonPhone, item.PersonEmail,
                        item.IdentityDocument?.ToString().PadLeft(2, '0'), item.IdentityDocumentSerial, item.IdentityDocumentNumber, item.IdentityDocumentIssueDate, item.IdentityDocumentIssuePlace, item.IdentityDocumentIssuePlaceCode,
                        item.RegistrationAddressCountry, item.RegistrationAddressRegion, item.RegistrationAddressKladrCode, item.RegistrationAddressFiasCode, item.RegistrationAddressString,
                        item.LocationAddressCountry, item.LocationAddressRegion, item.LocationAddressKladrCode, item.LocationAddressFiasCode, item.LocationAddressString);

                sw.WriteLine(text);
            }
        }

        /// <summary>
        /// ExceptWith changes the caller's set in place. For example, ownerIds {5, 9, 12} with Ids
        /// holding 9 leaves {5, 12}, and the condition becomes 'Number IN (5, 12)'. An empty
        /// remainder runs no query.
        /// </summary>
        public void AddData(StreamWriter sw, HashSet<long> ownerIds)
        {
            ownerIds.ExceptWith(Ids);
            if (ownerIds.Count > 0)
            {
                qeryCondition = "Number IN (" + string.Join(", ", ownerIds) + ")";
                try
                {
                    AddData(sw, GetData());
                }
                finally
                {
                    // The default selection comes back even when the query or a row throws.
                    qeryCondition = "IsActive = 1 AND PersonGroup_Id = 1";
                }
            }
        }
    }
}
