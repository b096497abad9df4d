using System;
using System.Collections.Generic;
using IS.DaldeNia.BLL.NSI.Interface.Reports;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.DAL.NSI;
using IS.DaldeNia.DAL.NSI.Reports.Interface;
using IS.DaldeNia.Platform.BLL;
using IS.DaldeNia.Platform.BLL.Infrastructure;
using IS.DaldeNia.Platform.BLL.Interface;
using IS.DaldeNia.Platform.BLL.Param;
using IS.DaldeNia.Platform.Core.Data;
using IS.DaldeNia.Platform.Core.Data.Enum;
using IS.DaldeNia.Platform.Core.Data.Infrastructure.ParamQuery;
using IS.DaldeNia.Platform.DAL.Common;

namespace IS.DaldeNia.BLL.NSI.Reports
{
    /// <summary>
    /// Класс бизнес-логики в области Excel файлов, созданных инспекцией
    /// </summary>
    public class ReportInspectorateExcelBLL : AbstractCRUDBLL<ReportInspectorateExcel>, IReportInspectorateExcelBLL<ReportInspectorateExcel>
    {
        /// <summary>
        /// Параметризованный конструктор
        /// </summary>
        /// <param name="userRights"></param>
        public ReportInspectorateExcelBLL(List<UserRights> userRights, UnitOfWorkBase uow)
            : base(userRights, uow)
        {

        }

        /// <summary>
        /// Конструктор для создания поставщика доступа к объекту с проверкой прав
        /// </summary>
        /// <param name="userRights"></param>
        /// <param name="checkRightItem">Проверка прав</param>
        public ReportInspectorateExcelBLL(List<UserRights> userRights, UnitOfWorkBase uow, ICheckRightItem checkRightItem)
            : base(userRights, uow, checkRightItem)
        {

        }

        #region DAO
        protected IAbstractDAO<ReportInspectorateExcel> reportInspectorateExcelDAO;
        protected IAbstractDAO<ReportInspectorateExcel> ReportInspectorateExcelDAO
        {
            get
            {
                if (reportInspectorateExcelDAO == null)
                {
                    // Cached on first use. The query methods below cast it to
                    // IReportInspectorateExcelDAO, so the DAO returned here has to implement that
                    // interface.
                    reportInspectorateExcelDAO = GetCRUDDAO();
                }
                return reportInspectorateExcelDAO;
            }


        }
        #endregion
        public override IAbstractDAO<ReportInspectorateExcel> GetCRUDDAO()
        {
            return GetDAOFactory().GetDAO<ReportInspectorateExcelDAO>();
        }
        #region IReportInspectorateExcelBLL<ReportInspectorateExcel> members
        /// <summary>
        /// Получить Excel файлы, созданные инспекцией по Id отчёта инспекции
        /// </summary>
        /// <param name="reportInspectorateId"></param>
        /// <returns></returns>
        public List<ReportInspectorateExcel> GetByReportInspectorateId(long reportInspectorateId)
        {
            // Returns only the files that belong to one inspection report.
            return (ReportInspectorateExcelDAO as IReportInspectorateExcelDAO).GetByReportInspectorateId(reportInspectorateId);
        }

        /// <summary>
        /// Получить Excel файлы, созданные инспекцией по Id отчёта реестра
        /// </summary>
        /// <param name="reportRegisterId"></param>
        /// <returns></returns>
        public List<ReportInspectorateExcel> GetByReportRegisterId(long reportRegisterId)
        {
            // Returns the files of every inspection report made under one register report.
            return (ReportInspectorateExcelDAO as IReportInspectorateExcelDAO).GetByReportRegisterId(reportRegisterId);
        }

        /// <summary>
        /// Получить Суммированные данные по ExcelTables отчётов инспекций для формирования Excel из шаблона отчёта реестра
        /// </summary>
        /// <param name="reportTemplateId">Id шаблона отчёта реестра</param>
        /// <param name="date">Дата актуальности отчёта</param>
        /// <returns></returns>
        public List<ReportInspectorateExcel> GetReportInspectorateExcelsSum(long reportTemplateId, DateTime date)
        {
            // Sums across inspections to fill the register template. The date selects which data
            // counts as current.
            return (ReportInspectorateExcelDAO as IReportInspectorateExcelDAO).GetReportInspectorateExcelsSum(reportTemplateId, date);
        }

        /// <summary>
        /// Получить Суммированные данные по ExcelTables отчётов инспекций для формирования Excel отчётов инспекций
        /// </summary>
        /// <param name="reportTemplateId">Id шаблона отчёта реестра</param>
        /// <param name="date">Дата актуальности отчёта</param>
        /// <returns></returns>
        public List<ReportInspectorateExcel> GetReportInspectorateExcelsSum(long inspectorateId, long reportTemplateId, long reportInspectorateId,  int month, DateTime date)
        {
            // This overload narrows the sums to one inspection and one inspection report within a
            // given month, for the inspection's own spreadsheet.
            return (ReportInspectorateExcelDAO as IReportInspectorateExcelDAO).GetReportInspectorateExcelsSum(inspectorateId, reportTemplateId, reportInspectorateId, month, date);
        }

        /// <summary>
        /// Получить новую модель с заполнеными полями со связями
        /// </summary>
        /// <param name="jsonItem">объект пришедший с клиента</param>
        /// <param name="executeType">тип добавления/изменения</param>
        /// <returns></returns>
        protected override PrepareItemResult<ReportInspectorateExcel> GetNewItemWithMapping(ReportInspectorateExcel jsonItem, ExecuteType executeType, QueryParamDeserialize queryParamDeserialize)
        {
            // The base mapping does not keep the link back to the parent report, so it is copied
            // from the client object. ReportInspectorateBLL sets this link just before each save.
            var result = base.GetNewItemWithMapping(jsonItem, executeType, queryParamDeserialize);

            result.Item.ReportInspectorate = jsonItem.ReportInspectorate;

            return result;
        }
        #endregion
    }
}
