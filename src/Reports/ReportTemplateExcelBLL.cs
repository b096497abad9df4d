/*
 * Business layer for Excel report template entries, which pair a field name with a cell address.
 * It also loads every entry of one report template. The DAO comes from the base DAO factory on
 * first use and is then cached, and the template lookup casts it to the Excel-specific DAO
 * interface. Validation adds to the base result one error for a blank field name and one for a
 * blank cell address.
 */
using System.Collections.Generic;
using IS.DaldeNia.BLL.NSI.Interface.Reports;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.DAL.NSI.Reports.Interface;
using IS.DaldeNia.Platform.BLL;
using IS.DaldeNia.Platform.BLL.Common;
using IS.DaldeNia.Platform.BLL.Interface;
using IS.DaldeNia.Platform.BLL.Param;
using IS.DaldeNia.Platform.Core.Data;
using IS.DaldeNia.Platform.DAL.Common;

namespace IS.DaldeNia.BLL.NSI.Reports
{
    public class ReportTemplateExcelBLL : AbstractCRUDBLL<ReportTemplateExcel>, IReportTemplateExcelBLL<ReportTemplateExcel>
    {
        protected IAbstractDAO<ReportTemplateExcel> reportTemplateExcelDAO;
        protected IAbstractDAO<ReportTemplateExcel> ReportTemplateExcelDAO
        {
            get
            {
                // Created once through GetCRUDDAO and then reused for the life of this object.
                if (reportTemplateExcelDAO == null)
                {
                    reportTemplateExcelDAO = GetCRUDDAO();
                }
                return reportTemplateExcelDAO;
            }
        }

        public ReportTemplateExcelBLL(List<UserRights> userRights, UnitOfWorkBase uow)
            : base(userRights, uow)
        {
        }

        public ReportTemplateExcelBLL(List<UserRights> userRights, UnitOfWorkBase uow, ICheckRightItem checkRightItem)
            : base(userRights, uow, checkRightItem)
        {
        }

        public override IAbstractDAO<ReportTemplateExcel> GetCRUDDAO()
        {
            return GetDAOFactory().GetDAO<DAL.NSI.ReportTemplateExcelDAO>();
        }

        public List<ReportTemplateExcel> GetByTemplateId(long reportTemplateId)
        {
            // The cast requires the DAO from the factory to implement IReportTemplateExcelDAO.
            return ((IReportTemplateExcelDAO)ReportTemplateExcelDAO).GetByTemplateId(reportTemplateId);
        }

        public override ValidateResult IsValidate(ReportTemplateExcel item, BaseParamValidate baseParamValidate)
        {
            ValidateResult result = base.IsValidate(item, baseParamValidate);
            // Null, empty or whitespace counts as missing; both checks always run, so an entry
            // with both values blank gets two errors.
            if (string.IsNullOrWhiteSpace(item.FieldName))
            {
                result.AddError("Не заполнено поле \"Наименование поля\".", MessageType.Error);
            }
            if (string.IsNullOrWhiteSpace(item.CellName))
            {
                result.AddError("Не заполнено поле \"Адрес ячейки для районного отчета\".", MessageType.Error);
            }

            return result;
        }
    }
}
