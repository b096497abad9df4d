/*
 * Handles the records that grant an inspectorate access to a register report. The generic CRUD
 * comes from the base class, and the one extra query, IsAccessToReportExist, is forwarded to the
 * DAO. ReportInspectorateBLL calls that query when deciding whether an inspectorate report may be
 * created.
 */
using System.Collections.Generic;
using IS.DaldeNia.BLL.NSI.Interface.Reports;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Core.Data.Infrastructure.ParamQuery.NSI;
using IS.DaldeNia.DAL.NSI;
using IS.DaldeNia.DAL.NSI.Reports.Interface;
using IS.DaldeNia.Platform.BLL;
using IS.DaldeNia.Platform.BLL.Interface;
using IS.DaldeNia.Platform.Core.Data;
using IS.DaldeNia.Platform.Core.Data.Infrastructure.ParamQuery;
using IS.DaldeNia.Platform.DAL.Common;

namespace IS.DaldeNia.BLL.NSI.Reports
{
    /// <summary>
    /// Класс бизнес-логики в области права доступа инспекции к отчёту реестра
    /// </summary>
    public class ReportRegisterAccessBLL : AbstractCRUDBLL<ReportRegisterAccess>,  IReportRegisterAccessBLL<ReportRegisterAccess>
    {
        /// <summary>
        /// Параметризованный конструктор
        /// </summary>
        /// <param name="userRights"></param>
        public ReportRegisterAccessBLL(List<UserRights> userRights, UnitOfWorkBase uow)
            : base(userRights, uow)
        {
            // Both constructors set IsReplaceInspectorate to false, so the setting is the same
            // whichever constructor is used.
            IsReplaceInspectorate = false;
        }

        /// <summary>
        /// Конструктор для создания поставщика доступа к объекту с проверкой прав
        /// </summary>
        /// <param name="userRights"></param>
        /// <param name="checkRightItem">Проверка прав</param>
        public ReportRegisterAccessBLL(List<UserRights> userRights, UnitOfWorkBase uow, ICheckRightItem checkRightItem)
            : base(userRights, uow, checkRightItem)
        {
            IsReplaceInspectorate = false;
        }

        #region DAO
        protected IAbstractDAO<ReportRegisterAccess> reportRegisterAccessDAO;
        protected IAbstractDAO<ReportRegisterAccess> ReportRegisterAccessDAO
        {
            get
            {
                // The DAO is resolved through GetCRUDDAO on first read and then cached, so later
                // calls reuse the same DAO.
                if (reportRegisterAccessDAO == null)
                {
                    reportRegisterAccessDAO = GetCRUDDAO();
                }
                return reportRegisterAccessDAO;
            }


        }
        #endregion
        public override IAbstractDAO<ReportRegisterAccess> GetCRUDDAO()
        {
            return GetDAOFactory().GetDAO<ReportRegisterAccessDAO>();
        }
        #region IReportRegisterAccessBLL<ReportRegisterAccess> members
        /// <summary>
        /// Наличие права инспекции к отчёту реестра
        /// </summary>
        /// <returns></returns>
        public bool IsAccessToReportExist(long reportRegisterId, long inspectorateId)
        {
            // The as-cast needs the factory's ReportRegisterAccessDAO to implement
            // IReportRegisterAccessDAO; otherwise it yields null and the call throws
            // NullReferenceException. Both Ids are passed through unchanged.
            return (ReportRegisterAccessDAO as IReportRegisterAccessDAO).IsAccessToReportExist(reportRegisterId, inspectorateId);
        }        
        #endregion
    }
}
