using System.IO;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Platform.BLL.Common;
using IS.DaldeNia.Platform.BLL.Interface;
using IS.DaldeNia.Platform.Core.Data;
using IS.DaldeNia.Platform.Core.Data.Infrastructure.ParamQuery;
using IS.DaldeNia.Platform.DAL.Common;

namespace IS.DaldeNia.BLL.NSI.Interface.Reports
{
    /// <summary>
    /// Интерфейс бизнес-логики отчетов в рамках исполнительской дисциплины
    /// </summary>
    public interface IReportInspectorateBLL<T> : IAbstractCRUDBLL<T>
        where T : ReportInspectorate, new()
    {
        /// <summary>
        /// Decides whether an inspectorate may create a report for the register entry, given the
        /// report's end date and whether a report was already passed.
        /// </summary>
        ValidateResult IsCanReportBeCreate(long reportRegisterId, long inspectorateId,
            System.DateTime reportEndDate, bool wasReportPass);

        bool IsReportExist(long reportRegisterId);
        /// <summary>
        /// Unlike IsReportExist, this check is limited to one inspectorate.
        /// </summary>
        bool IsReportForInspectorateExist(long reportRegisterId, long inspectorateId);

        /// <summary>
        /// Takes the uploaded file content from the stream. False means failure, and the reason is
        /// returned in error.
        /// </summary>
        bool ReciveFile(string filePath, out string error, MemoryStream memoryStream);
    }

    /// <summary>
    /// Интерфейс бизнес-логики Excel-данных отчетов в рамках исполнительской дисциплины
    /// </summary>
    public interface IReportInspectorateExcelBLL<T> : IAbstractCRUDBLL<T>
        where T : ReportInspectorateExcel, new()
    {
        System.Collections.Generic.List<T> GetByReportInspectorateId(long reportInspectorateId);
        System.Collections.Generic.List<T> GetByReportRegisterId(long reportRegisterId);

        /// <summary>
        /// Sums the Excel data of all reports for a template as of the date.
        /// </summary>
        System.Collections.Generic.List<T> GetReportInspectorateExcelsSum(long reportTemplateId,
            System.DateTime date);
        /// <summary>
        /// Narrows the sum to one inspectorate, one report and one month.
        /// </summary>
        System.Collections.Generic.List<T> GetReportInspectorateExcelsSum(long inspectorateId, long reportTemplateId,
            long reportInspectorateId, int month, System.DateTime date);
    }

    /// <summary>
    /// Интерфейс бизнес-логики доступа к отчету
    /// </summary>
    public interface IReportRegisterAccessBLL<T> : IAbstractCRUDBLL<T>
        where T : ReportRegisterAccess, new()
    {
        bool IsAccessToReportExist(long reportRegisterId, long inspectorateId);
    }

    /// <summary>
    /// Интерфейс бизнес-логики регистра форм отчетов в рамках исполнительской дисциплины
    /// </summary>
    public interface IReportRegisterBLL<T> : IAbstractCRUDBLL<T>
        where T : ReportRegister, new()
    {
        /// <summary>
        /// Gives the months already taken for the year and template; id is the register entry being
        /// edited.
        /// </summary>
        System.Collections.Generic.List<int> GetCollectionUsedMonths(int year, long? reportTemplateId, long id);
        bool IsReportExist(long reportTemplateId);
        bool IsReportWasPassed(long reportTemplateId);
    }

    /// <summary>
    /// Интерфейс бизнес-логики шаблонов форм отчетов в рамках исполнительской дисциплины
    /// </summary>
    public interface IReportTemplateBLL<T> : IAbstractCRUDBLL<T>
        where T : ReportTemplate, new()
    {
        System.Collections.Generic.List<T> GetAccessibleReportTemplates();
        /// <summary>
        /// Stores the bytes, can change filePath to where they actually went, and returns false
        /// with error on failure.
        /// </summary>
        bool SendFile(byte[] byteArray, ref string filePath, out string error);
    }

    /// <summary>
    /// Интерфейс бизнес-логики файлов шаблонов в рамках исполнительской дисциплины
    /// </summary>
    public interface IReportTemplateExcelBLL<T> : IAbstractCRUDBLL<T>
        where T : ReportTemplateExcel, new()
    {
        System.Collections.Generic.List<T> GetByTemplateId(long reportTemplateId);
    }

    /// <summary>
    /// Интерфейс бизнес-логики файлов шаблонов в рамках исполнительской дисциплины
    /// </summary>
    public interface IReportTemplateFileBLL<T> : IAbstractCRUDBLL<T>
        where T : ReportTemplateFile, new()
    {
        System.Collections.Generic.List<T> GetByTemplateId(long reportTemplateId);

        /// <summary>
        /// templateType picks which template file's path is returned.
        /// </summary>
        string GetReportTemplatePath(int templateType, long reportTemplateId);
    }
}
