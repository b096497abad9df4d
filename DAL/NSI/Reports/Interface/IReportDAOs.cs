using System;
using System.Collections.Generic;
using System.IO;
using IS.DaldeNia.Core.Data;

namespace IS.DaldeNia.DAL.NSI.Reports.Interface
{
    public interface IReportTemplateDAO
    {
        /// <summary>
        /// The templates of the register reports that the current inspectorate may report on.
        /// </summary>
        List<ReportTemplate> GetAccessibleReportTemplates();

        /// <summary>
        /// Stores the bytes in the file store; filePath becomes the stored file's path.
        /// </summary>
        bool SendFile(byte[] byteArray, ref string filePath, out string error);
    }

    public interface IReportTemplateExcelDAO
    {
        List<ReportTemplateExcel> GetByTemplateId(long reportTemplateId);
    }

    public interface IReportTemplateFileDAO
    {
        List<ReportTemplateFile> GetByTemplateId(long reportTemplateId);
    }

    public interface IReportRegisterDAO
    {
        /// <summary>
        /// Whether another yearly report (id aside) of the template covers the year.
        /// </summary>
        bool GetYearReportExist(int year, long? reportTemplateId, long id);

        /// <summary>
        /// The months of the other monthly reports (id aside) of the template in the year.
        /// </summary>
        List<int> GetCollectionUsedMonths(int year, long? reportTemplateId, long id);

        bool IsReportExist(long reportTemplateId);

        /// <summary>
        /// Whether a report of the template has been delivered.
        /// </summary>
        bool IsReportWasPassed(long reportTemplateId);
    }

    public interface IReportRegisterAccessDAO
    {
        bool IsAccessToReportExist(long reportRegisterId, long inspectorateId);
    }

    public interface IReportInspectorateDAO
    {
        bool IsReportExist(long reportRegisterId);

        bool IsReportForInspectorateExist(long reportRegisterId, long inspectorateId);

        /// <summary>
        /// Copies the stored file (a path in or under the file store) into the stream; false with
        /// the reason when it cannot.
        /// </summary>
        bool ReciveFile(string filePath, out string error, MemoryStream memoryStream);
    }

    public interface IReportInspectorateExcelDAO
    {
        List<ReportInspectorateExcel> GetByReportInspectorateId(long reportInspectorateId);

        List<ReportInspectorateExcel> GetByReportRegisterId(long reportRegisterId);

        /// <summary>
        /// Each field's values summed over the inspectorates' reports on the template's register
        /// reports whose period holds the date.
        /// </summary>
        List<ReportInspectorateExcel> GetReportInspectorateExcelsSum(long reportTemplateId, DateTime date);

        /// <summary>
        /// Each field's values summed over one inspectorate's reports on the template in the
        /// date's year, from January to the month, and over the given report.
        /// </summary>
        List<ReportInspectorateExcel> GetReportInspectorateExcelsSum(long inspectorateId, long reportTemplateId, long reportInspectorateId, int month, DateTime date);
    }
}
