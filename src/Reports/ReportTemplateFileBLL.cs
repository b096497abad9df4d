/*
 * Business layer for report template files: it gets its DAO from the base factory on first use,
 * loads the files of one report template, and picks a file path by template type. The path lookup
 * filters the loaded files in memory, so it relies on GetByTemplateId for its data.
 */
using IS.DaldeNia.BLL.NSI.Interface.Reports;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.DAL.NSI.Reports.Interface;
using IS.DaldeNia.Platform.BLL;
using IS.DaldeNia.Platform.BLL.Interface;
using IS.DaldeNia.Platform.Core.Data;
using IS.DaldeNia.Platform.DAL.Common;
using System.Collections.Generic;
using System.Linq;

namespace IS.DaldeNia.BLL.NSI.Reports
{
    public class ReportTemplateFileBLL : AbstractCRUDBLL<ReportTemplateFile>, IReportTemplateFileBLL<ReportTemplateFile>
    {
        protected IAbstractDAO<ReportTemplateFile> reportTemplateFileDAO;
        protected IAbstractDAO<ReportTemplateFile> ReportTemplateFileDAO
        {
            get
            {
                // Filled from GetCRUDDAO on first access and cached in the field.
                if (reportTemplateFileDAO == null)
                {
                    reportTemplateFileDAO = GetCRUDDAO();
                }
                return reportTemplateFileDAO;
            }
        }


        public ReportTemplateFileBLL(List<UserRights> userRights, UnitOfWorkBase uow)
            : base(userRights, uow)
        {
        }

        public ReportTemplateFileBLL(List<UserRights> userRights, UnitOfWorkBase uow, ICheckRightItem checkRightItem)
            : base(userRights, uow, checkRightItem)
        {
        }

        public override IAbstractDAO<ReportTemplateFile> GetCRUDDAO()
        {
            return GetDAOFactory().GetDAO<DAL.NSI.ReportTemplateFileDAO>();
        }

        public List<ReportTemplateFile> GetByTemplateId(long reportTemplateId)
        {
            return ((IReportTemplateFileDAO)ReportTemplateFileDAO).GetByTemplateId(reportTemplateId);
        }

        /// <summary>
        /// Вернуть путь шаблона по его категории
        /// </summary>
        /// <param name="templateType">Категория (тип) шаблона</param>
        /// <returns></returns>
        public string GetReportTemplatePath(int templateType, long reportTemplateId)
        {
            // SingleOrDefault gives null when no file has the type, and ?. then returns a null
            // path; two or more files of the same type throw InvalidOperationException. For
            // example, files of types 1 and 2 with templateType 3 give null.
            return GetByTemplateId(reportTemplateId).Where(x => x.TemplateType == templateType).SingleOrDefault()?.FilePath;
        }
    }
}
