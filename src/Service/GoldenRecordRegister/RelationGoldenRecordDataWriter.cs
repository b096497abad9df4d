/*
 * Writes relation records as CSV: a 21-column header followed by one line per item, with each item
 * passed through PrepareItem first. No field check runs for this data set, and unlike the license
 * and vehicle writers it collects no owner ids.
 */
using IS.DaldeNia.Core.Data.Service.GoldenRecordRegister;
using IS.DaldeNia.Platform.DAL.Common;
using System.Collections.Generic;
using System.IO;

namespace IS.DaldeNia.BLL.NSI.Service.GoldenRecordRegister
{
    public class RelationGoldenRecordDataWriter : AbstractGoldenRecordDataWriter<Relation>
    {

        protected override string ErrorMessage
        {
            get { return "Ошибка при записи данных по связям лиц в поток."; }
        }

        public RelationGoldenRecordDataWriter(UnitOfWorkBase uow)
            : base(uow)
        {
        }

        protected override void CheckRequeredFields(Relation item)
        {
        }

        protected override string GetDataHeader()
        {
            // The column order matches placeholders {0} to {20} in WriteData.
            return "ownerId,relationDate,relationType,relatedPersonId,relationDocument,relationDocumentSerial,relationDocumentNumber,relationDocumentIssueDate,relationDocumentIssuePlace,relationCreateDate,relatedPersonLastName,relatedPersonFirstName,relatedPersonMiddleName,relatedPersonBirthDate,relatedPersonSnils,relatedPersonIdentityDocument,relatedPersonIdentityDocumentSerial,relatedPersonIdentityDocumentNumber,relatedPersonIdentityDocumentIssueDate,relatedPersonIdentityDocumentIssuePlace,relatedPersonIdentityDocumentIssuePlaceCode";
        }

        protected override string GetSqlQuery()
        {
            return string.Empty;
        }

        /// <summary>
        /// Writes the header once, then one line per item in list order; an empty list yields only
        /// the header.
        /// </summary>
        protected override void WriteData(StreamWriter sw, List<Relation> items)
        {
            sw.WriteLine(GetDataHeader());
            string text = string.Empty;
            foreach (var item in items)
            {
                PrepareItem(item);
                // Five fields are dates printed as yyyy-MM-dd: relation date {1}, document issue
                // date {7}, creation date {9}, the related person's birth date {13} and their
                // document issue date {18}. Null arguments print as empty fields.
                text =
                    string.Format(
                        "{0},{1:yyyy-MM-dd},{2},{3},{4},{5},{6}," +
                        "{7:yyyy-MM-dd},{8},{9:yyyy-MM-dd},{10},{11}," +
                        "{12},{13:yyyy-MM-dd},{14},{15},{16}," +
                        "{17},{18:yyyy-MM-dd},{19},{20}",
                        item.OwnerId, item.RelationDate, item.RelationType, item.RelatedPersonId, item.RelationDocument, item.RelationDocumentSerial, item.RelationDocumentNumber,
                        item.RelationDocumentIssueDate, item.RelationDocumentIssuePlace, item.RelationCreateDate, item.RelatedPersonLastName, item.RelatedPersonFirstName,
                        item.RelatedPersonMiddleName, item.RelatedPersonBirthDate, item.RelatedPersonSnils, item.RelatedPersonIdentityDocument, item.RelatedPersonIdentityDocumentSerial,
                        item.RelatedPersonIdentityDocumentNumber, item.RelatedPersonIdentityDocumentIssueDate, item.RelatedPersonIdentityDocumentIssuePlace, item.RelatedPersonIdentityDocumentIssuePlaceCode);

                sw.WriteLine(text);
            }
        }

    }
}
