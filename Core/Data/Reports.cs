using System;
using System.Collections.Generic;
using IS.DaldeNia.Platform.Core.Data;

namespace IS.DaldeNia.Core.Data
{
    /// <summary>
    /// A report form: the Excel cells its fields go to and its template files.
    /// </summary>
    public class ReportTemplate
    {
        public long Id { get; set; }
        public string Name { get; set; }
        public DateTime CreationDate { get; set; }
        public ICollection<ReportTemplateExcel> ReportTemplateExcel { get; set; } = new HashSet<ReportTemplateExcel>();
        public ICollection<ReportTemplateFile> ReportTemplateFile { get; set; } = new HashSet<ReportTemplateFile>();
    }

    public class ReportTemplateExcel
    {
        public long Id { get; set; }
        public long? ReportTemplate_Id { get; set; }
        public string FieldName { get; set; }
        public string CellName { get; set; }
        public string CellNameInsp { get; set; }
        public string CellNameInspYear { get; set; }
        public string CellNameYear { get; set; }
    }

    /// <summary>
    /// A file of a template; TemplateType 1 is the summary report's template.
    /// </summary>
    public class ReportTemplateFile
    {
        public long Id { get; set; }
        public long? ReportTemplate_Id { get; set; }
        public int TemplateType { get; set; }
        public string FilePath { get; set; }
        public string FileName { get; set; }
    }

    /// <summary>
    /// A report of a template for one period (PeriodType: ED.PeriodTypeNSI), due by ReportEndDate.
    /// </summary>
    public class ReportRegister
    {
        public long Id { get; set; }
        public string Name { get; set; }
        public long? ReportTemplate_Id { get; set; }
        public int PeriodType { get; set; }
        public DateTime? BeginDate { get; set; }
        public DateTime? EndDate { get; set; }
        public DateTime? ReportEndDate { get; set; }
        public bool ReportDelivered { get; set; }
        public ICollection<ReportRegisterAccess> ReportRegisterAccess { get; set; } = new HashSet<ReportRegisterAccess>();
    }

    /// <summary>
    /// The right of an inspectorate (Inspectorate_Id) to report on a register report.
    /// </summary>
    public class ReportRegisterAccess : InspectorateDomainObject
    {
        public long? ReportRegister_Id { get; set; }
    }

    /// <summary>
    /// The report of one inspectorate on a register report.
    /// </summary>
    public class ReportInspectorate : InspectorateDomainObject
    {
        public string Name { get; set; }
        public long? ReportRegister_Id { get; set; }
        public ReportRegister ReportRegister { get; set; }
        public ICollection<ReportInspectorateExcel> ReportInspectorateExcel { get; set; } = new HashSet<ReportInspectorateExcel>();
    }

    /// <summary>
    /// The value of one field of an inspectorate's report.
    /// </summary>
    public class ReportInspectorateExcel
    {
        public long Id { get; set; }
        public long? ReportInspectorate_Id { get; set; }
        public ReportInspectorate ReportInspectorate { get; set; }
        public string FieldName { get; set; }
        public decimal? Value { get; set; }
    }
}
