/*
 * Exports the operator-certificate data set as CSV lines. GetSqlQuery supplies the selection, with
 * one row per owner number, and WriteData writes the header followed by one line per item after
 * PrepareItem has run on it. While writing, every item's OwnerId goes into OwnerIds. That is the
 * same kind of set that PersonGoldenRecordDataWriter.AddData(StreamWriter, HashSet<long>) takes to
 * add owners missing from the person output.
 */
using IS.DaldeNia.Core.Data.Service.GoldenRecordRegister;
using IS.DaldeNia.Platform.DAL.Common;
using System.Collections.Generic;
using System.IO;

namespace IS.DaldeNia.BLL.NSI.Service.GoldenRecordRegister
{
    /// <summary>
    /// The five driver's-licence columns are selected as NULL in the query, so only the
    /// operator-certificate columns carry query data.
    /// </summary>
    public class LicenseGoldenRecordDataWriter : AbstractGoldenRecordDataWriter<License>
    {
        protected override string ErrorMessage
        {
            get { return "Ошибка при записи данных по удостоверениям тракториста-машиниста и водительских удостоверений лиц в поток."; }
        }

        public LicenseGoldenRecordDataWriter(UnitOfWorkBase uow)
            : base(uow)
        {
        }

        /// <summary>
        /// WriteData fills this set and nothing here clears it, so ids from repeated WriteData
        /// calls on one instance accumulate; an owner with several rows is stored once.
        /// </summary>
        public HashSet<long> OwnerIds { get; private set; } = new HashSet<long>();

        /// <summary>
        /// This data set has no required-field check; the override does nothing.
        /// </summary>
        protected override void CheckRequeredFields(License item)
        {
        }

        /// <summary>
        /// Eleven columns, in the same order as placeholders {0} to {10} in WriteData; changing one
        /// means changing the other.
        /// </summary>
        protected override string GetDataHeader()
        {
            return "ownerId,operatorCertificateCategory,operatorCertificateSerial,operatorCertificateNumber,operatorCertificateIssueDate,operatorCertificateIssueOrg,driversLicenseCategory,driversLicenseSerial,driversLicenseNumber,driversLicenseIssueDate,driversLicenseIssueOrg";
        }


        /// <summary>
        /// Keeps one certificate operation per owner number: a row is dropped when the same owner
        /// has a later operation, or an equal-dated one while this row is in vwInvalidCertificate,
        /// so on a tie the row not in vwInvalidCertificate is kept.
        /// </summary>
        protected override string GetSqlQuery()
        {    
                // The number is left-padded with zeros to six digits: CertificateNumber 4521 has
                // length 4, so '00' is taken from '000000' and the result is '004521', while a
                // number of six or more digits gets no prefix. Casting operationDate_Cache to date
                // drops its time part. In the subquery, c2.Id <> common.Id keeps a row from being
                // compared with itself, so a lone operation for an owner number is never dropped.
                return "SELECT p.Number AS OwnerId, " +
                       "    cer.Categories AS OperatorCertificateCategory, " +
                       "    CertificateSerie AS OperatorCertificateSerial, " +
                       "    SUBSTRING('000000', 1, 6 - LEN(SUBSTRING(CAST(CertificateNumber AS VARCHAR), 1, 6)))" +
                       "        + CAST(CertificateNumber AS NVARCHAR) AS OperatorCertificateNumber, " +
                       "    CAST(common.operationDate_Cache AS date) AS OperatorCertificateIssueDate, " +
                       "    insp.Name AS OperatorCertificateIssueOrg, " +
                       "    NULL AS DriversLicenseCategory, " +
                       "    NULL AS DriversLicenseSerial, " +
                       "    NULL AS DriversLicenseNumber, " +
                       "    NULL AS DriversLicenseIssueDate, " +
                       "    NULL AS DriversLicenseIssueOrg " +
                       "FROM " +
                       "    OperationSet_CommonCertificateOperation common " +
                       "JOIN vwCertificate cer" +
                       "    ON cer.Id = common.Id " +
                       "JOIN OperationTypeSet ots on common.OperationType_Id_Cache = ots.Id " +
                       "JOIN vwPersonCommon p" +
                       "    ON common.Person_Id_Cache = p.Id " +
                       "JOIN InspectorSet" +
                       "    ON common.Inspector_Id_Cache = dbo.InspectorSet.Id " +
                       "JOIN InspectorateSet insp" +
                       "    ON dbo.InspectorSet.Inspectorate_Id = insp.Id " +
                       "WHERE " +
                       "    NOT EXISTS " +
                       "    ( " +
                       "       SELECT * " +
                       "       FROM " +
                       "           OperationSet_CommonCertificateOperation c2" +
                       "       JOIN vwPersonCommon p2" +
                       "           ON c2.Person_Id_Cache = p2.Id " +
                       "       WHERE " +
                       "           (p2.Number=p.Number AND " +
                       "           (c2.OperationDate_Cache > common.OperationDate_Cache " +
                       "                OR " +
                       "           (c2.OperationDate_Cache = common.OperationDate_Cache " +
                       "                    AND " +
                       "                EXISTS " +
                       "                    (SELECT * FROM [vwInvalidCertificate] invalid WHERE invalid.Id = common.id))) " +
                       "             AND c2.Id <> common.Id) " +
                       "    ) " +
                       "ORDER BY p.Number";
        }

        /// <summary>
        /// Writes the header once, then one line per item in list order; an empty list yields a
        /// header-only output.
        /// </summary>
        protected override void WriteData(StreamWriter sw, List<License> items)
        {
            sw.WriteLine(GetDataHeader());
            string text = string.Empty;
            foreach (var item in items)
            {
                PrepareItem(item);
                OwnerIds.Add(item.OwnerId);

                // PrepareItem has quoted the text values, so a comma inside a field such as the
                // issuing organisation stays in its column.
                text =
                    string.Format(
                        "{0},{1},{2},{3},{4:yyyy-MM-dd}," +
                        "{5},{6},{7},{8},{9:yyyy-MM-dd},{10}",
                        item.OwnerId, item.OperatorCertificateCategory, item.OperatorCertificateSerial, item.OperatorCertificateNumber, item.OperatorCertificateIssueDate,
                        item.OperatorCertificateIssueOrg, item.DriversLicenseCategory, item.DriversLicenseSerial, item.DriversLicenseNumber, item.DriversLicenseIssueDate,
                        item.DriversLicenseIssueOrg);

                // The line holds the two dates as yyyy-MM-dd through the {4} and {9} specifiers,
                // and any null argument as an empty field between commas.
                sw.WriteLine(text);
            }
        }
    }
}
