/*
 * Report DAOs for templates, register reports, access grants and the inspectorates' submitted
 * reports with their field values. Files go through the folder that OptionDAO gives: SendFile
 * writes template bytes under it and returns the stored path, and ReciveFile reads a path back
 * into a caller's stream. The Excel DAO sums field values across reports, grouping in the database
 * and building the result objects in memory.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.DAL.Common;
using IS.DaldeNia.DAL.NSI.Reports.Interface;
using IS.DaldeNia.Platform.DAL.Common;

namespace IS.DaldeNia.DAL.NSI
{
    public class ReportTemplateDAO : AbstractDAO<ReportTemplate>, IReportTemplateDAO
    {
        public ReportTemplateDAO(UnitOfWorkBase uow) : base(uow) { }

        public List<ReportTemplate> GetAccessibleReportTemplates()
        {
            // The current inspectorate is read once into a local that the query captures.
            var inspectorateId = Current.Inspectorate_Id;
            // A template is kept when some register report of it grants access to the
            // inspectorate. Because this filters the template set rather than joining, a template
            // with several matching reports still appears once.
            return Set.Where(t => Context.Set<ReportRegister>()
                    .Any(r => r.ReportTemplate_Id == t.Id && r.ReportRegisterAccess.Any(a => a.Inspectorate_Id == inspectorateId)))
                .OrderBy(x => x.Name).ToList();
        }

        public bool SendFile(byte[] byteArray, ref string filePath, out string error)
        {
            try
            {
                // The subfolder is named after the ReportTemplate type, and CreateDirectory does
                // nothing when the folder already exists.
                var folder = Path.Combine(new OptionDAO(_unitOfWork).FileStorePath, typeof(ReportTemplate).Name);
                Directory.CreateDirectory(folder);
                // GetFileName drops any directories from the incoming path, and the "N" format
                // gives 32 hex digits without hyphens. Two uploads of a.xlsx therefore land under
                // different names, each a prefix followed by _a.xlsx.
                var target = Path.Combine(folder, Guid.NewGuid().ToString("N") + "_" + Path.GetFileName(filePath));
                File.WriteAllBytes(target, byteArray);
                // The caller's path is replaced only on success; on an exception it keeps its old
                // value and error carries the message.
                filePath = target;
                error = null;
                return true;
            }
            catch (Exception e)
            {
                error = e.Message;
                return false;
            }
        }
    }

    public class ReportTemplateExcelDAO : AbstractDAO<ReportTemplateExcel>, IReportTemplateExcelDAO
    {
        public ReportTemplateExcelDAO(UnitOfWorkBase uow) : base(uow) { }

        public List<ReportTemplateExcel> GetByTemplateId(long reportTemplateId)
        {
            return Set.Where(x => x.ReportTemplate_Id == reportTemplateId).ToList();
        }
    }

    public class ReportTemplateFileDAO : AbstractDAO<ReportTemplateFile>, IReportTemplateFileDAO
    {
        public ReportTemplateFileDAO(UnitOfWorkBase uow) : base(uow) { }

        public List<ReportTemplateFile> GetByTemplateId(long reportTemplateId)
        {
            return Set.Where(x => x.ReportTemplate_Id == reportTemplateId).ToList();
        }
    }

    public class ReportRegisterDAO : AbstractDAO<ReportRegister>, IReportRegisterDAO
    {
        public ReportRegisterDAO(UnitOfWorkBase uow) : base(uow) { }

        /// <summary>
        /// The report with the given id is excluded so that a report being edited does not clash
        /// with itself, and rows without a BeginDate never match.
        /// </summary>
        private IQueryable<ReportRegister> OthersOfYear(int year, long? reportTemplateId, long id, ED.PeriodTypeNSI periodType)
        {
            return Set.Where(x => x.Id != id && x.ReportTemplate_Id == reportTemplateId && x.PeriodType == (int)periodType
                && x.BeginDate.HasValue && x.BeginDate.Value.Year == year);
        }

        public bool GetYearReportExist(int year, long? reportTemplateId, long id)
        {
            // Checks for another report with the yearly period type.
            return OthersOfYear(year, reportTemplateId, id, ED.PeriodTypeNSI.Roczny).Any();
        }

        public List<int> GetCollectionUsedMonths(int year, long? reportTemplateId, long id)
        {
            // If the other monthly reports began in March, March and June, the result is [3, 6].
            return OthersOfYear(year, reportTemplateId, id, ED.PeriodTypeNSI.Miesieczny)
                .Select(x => x.BeginDate.Value.Month).Distinct().OrderBy(x => x).ToList();
        }

        public bool IsReportExist(long reportTemplateId)
        {
            return Set.Any(x => x.ReportTemplate_Id == reportTemplateId);
        }

        public bool IsReportWasPassed(long reportTemplateId)
        {
            // Counts only reports whose ReportDelivered flag is set.
            return Set.Any(x => x.ReportTemplate_Id == reportTemplateId && x.ReportDelivered);
        }
    }

    public class ReportRegisterAccessDAO : AbstractDAO<ReportRegisterAccess>, IReportRegisterAccessDAO
    {
        public ReportRegisterAccessDAO(UnitOfWorkBase uow) : base(uow) { }

        public bool IsAccessToReportExist(long reportRegisterId, long inspectorateId)
        {
            return Set.Any(x => x.ReportRegister_Id == reportRegisterId && x.Inspectorate_Id == inspectorateId);
        }
    }

    public class ReportInspectorateDAO : AbstractDAO<ReportInspectorate>, IReportInspectorateDAO
    {
        public ReportInspectorateDAO(UnitOfWorkBase uow) : base(uow) { }

        public bool IsReportExist(long reportRegisterId)
        {
            return Set.Any(x => x.ReportRegister_Id == reportRegisterId);
        }

        public bool IsReportForInspectorateExist(long reportRegisterId, long inspectorateId)
        {
            return Set.Any(x => x.ReportRegister_Id == reportRegisterId && x.Inspectorate_Id == inspectorateId);
        }

        public bool ReciveFile(string filePath, out string error, MemoryStream memoryStream)
        {
            try
            {
                // Path.Combine returns the second part as it is when that part is rooted, so a
                // full path from SendFile is used unchanged and a relative one resolves under the
                // store. A null path becomes the store folder itself, which File.Exists reports as
                // missing.
                var path = Path.Combine(new OptionDAO(_unitOfWork).FileStorePath, filePath ?? string.Empty);
                if (!File.Exists(path))
                {
                    error = $"Файл '{filePath}' не найден.";
                    return false;
                }

                using (var file = File.OpenRead(path))
                {
                    // The copy writes at the stream's current position.
                    file.CopyTo(memoryStream);
                }
                // Rewound so the caller reads the file from its start.
                memoryStream.Position = 0;
                error = null;
                return true;
            }
            catch (Exception e)
            {
                error = e.Message;
                return false;
            }
        }
    }

    public class ReportInspectorateExcelDAO : AbstractDAO<ReportInspectorateExcel>, IReportInspectorateExcelDAO
    {
        public ReportInspectorateExcelDAO(UnitOfWorkBase uow) : base(uow) { }

        public List<ReportInspectorateExcel> GetByReportInspectorateId(long reportInspectorateId)
        {
            return Set.Where(x => x.ReportInspectorate_Id == reportInspectorateId).ToList();
        }

        public List<ReportInspectorateExcel> GetByReportRegisterId(long reportRegisterId)
        {
            // The navigation is translated into a join in the query, so no report rows are loaded
            // separately.
            return Set.Where(x => x.ReportInspectorate.ReportRegister_Id == reportRegisterId).ToList();
        }

        public List<ReportInspectorateExcel> GetReportInspectorateExcelsSum(long reportTemplateId, DateTime date)
        {
            // BeginDate is compared with the full date but EndDate with its midnight. A date at
            // 10:00 on a period's last day still matches when EndDate is stored at that midnight.
            return Sum(Set.Where(x => x.ReportInspectorate.ReportRegister.ReportTemplate_Id == reportTemplateId
                && x.ReportInspectorate.ReportRegister.BeginDate <= date && x.ReportInspectorate.ReportRegister.EndDate >= date.Date));
        }

        public List<ReportInspectorateExcel> GetReportInspectorateExcelsSum(long inspectorateId, long reportTemplateId, long reportInspectorateId, int month, DateTime date)
        {
            // The given report is always included, together with each of the inspectorate's
            // reports on the template that began in the date's year up to the month. With month 3
            // that is January to March plus the given report.
            return Sum(Set.Where(x => x.ReportInspectorate.Inspectorate_Id == inspectorateId
                && x.ReportInspectorate.ReportRegister.ReportTemplate_Id == reportTemplateId
                && (x.ReportInspectorate_Id == reportInspectorateId
                    || (x.ReportInspectorate.ReportRegister.BeginDate.Value.Year == date.Year
                        && x.ReportInspectorate.ReportRegister.BeginDate.Value.Month <= month))));
        }

        /// <summary>
        /// One row per field name with the sum of its values.
        /// </summary>
        private static List<ReportInspectorateExcel> Sum(IQueryable<ReportInspectorateExcel> rows)
        {
            // Grouping and summing run in the database. The new objects are built after ToList, so
            // they are plain in-memory rows, not tracked entities. Rows A=2, A=5 and B=1 give A=7
            // and B=1, ordered by field name.
            return rows.GroupBy(x => x.FieldName).Select(x => new { FieldName = x.Key, Value = x.Sum(v => v.Value) }).ToList()
                .Select(x => new ReportInspectorateExcel { FieldName = x.FieldName, Value = x.Value }).OrderBy(x => x.FieldName).ToList();
        }
    }
}
