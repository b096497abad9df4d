/*
 * Handles creating and updating inspectorate reports and the Excel files attached to them, on top
 * of the generic CRUD base. Before an add, GetNewItemWithMapping loads the register report and
 * calls IsCanReportBeCreate. That method checks, in this order, for an existing report, an access
 * record, the delivery deadline and the delivered flag. Each attached file is then saved through a
 * child Excel BLL; on update, stored files that are missing from the incoming list are deleted
 * first. The child BLLs and the DAO are created on first use and cached in fields, and each child
 * BLL gets this object's rights list and unit of work.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using IS.DaldeNia.BLL.NSI.Interface.Reports;
using IS.DaldeNia.BLL.NSI.Validate.Reports;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Core.Data.Infrastructure.ParamQuery.NSI;
using IS.DaldeNia.DAL.NSI;
using IS.DaldeNia.DAL.NSI.Reports.Interface;
using IS.DaldeNia.Platform.BLL;
using IS.DaldeNia.Platform.BLL.Common;
using IS.DaldeNia.Platform.BLL.Infrastructure;
using IS.DaldeNia.Platform.BLL.Infrastructure.Enum;
using IS.DaldeNia.Platform.BLL.Interface;
using IS.DaldeNia.Platform.BLL.Param;
using IS.DaldeNia.Platform.Core.Data;
using IS.DaldeNia.Platform.Core.Data.Enum;
using IS.DaldeNia.Platform.Core.Data.Infrastructure.ParamQuery;
using IS.DaldeNia.Platform.DAL.Common;

namespace IS.DaldeNia.BLL.NSI.Reports
{
    /// <summary>
    /// Класс бизнес-логики в области формирования отчётов инспекций
    /// </summary>
    public class ReportInspectorateBLL : AbstractCRUDBLL<ReportInspectorate, ReportInspectorateQueryParam>, IReportInspectorateBLL<ReportInspectorate>
    {

        #region Deps

        /// <summary>
        /// Holds the cached Excel BLL; it stays null until the ReportInspectorateExcelBLL property
        /// is first read.
        /// </summary>
        protected IReportInspectorateExcelBLL<ReportInspectorateExcel> reportInspectorateExcelBLL;
        /// <summary>
        /// Excel файлы, созданные инспекцией
        /// </summary>
        protected virtual IReportInspectorateExcelBLL<ReportInspectorateExcel> ReportInspectorateExcelBLL
        {
            get
            {
                // The BLL is built only once per instance and gets the same rights list and unit
                // of work as this object, so saves and deletes of files go through the same uow as
                // the report itself.
                if (reportInspectorateExcelBLL == null)
                {
                    reportInspectorateExcelBLL = new ReportInspectorateExcelBLL(_userRights, uow, new ReportInspectorateExcelValidateRightItem())
                    {
                        IsChangeWithoutSave = true,
                        IsDeleteWithoutSave = true,
                    };
                }
                return reportInspectorateExcelBLL;
            }
        }

        /// <summary>
        /// Holds the cached register-report BLL. It is read only on add, to fetch the register
        /// report's end date and delivered flag.
        /// </summary>
        protected IReportRegisterBLL<ReportRegister> reportRegisterBLL;
        protected virtual IReportRegisterBLL<ReportRegister> ReportRegisterBLL
        {
            get
            {
                if (reportRegisterBLL == null)
                {
                    reportRegisterBLL = new ReportRegisterBLL(_userRights, uow, new ReportRegisterValidateRightItem())
                    {
                        IsChangeWithoutSave = true,
                        IsDeleteWithoutSave = true
                    };
                }
                return reportRegisterBLL;
            }
        }

        /// <summary>
        /// Holds the cached access BLL, used only by IsCanReportBeCreate for its access check.
        /// </summary>
        protected IReportRegisterAccessBLL<ReportRegisterAccess> reportRegisterAccessBLL;
        protected virtual IReportRegisterAccessBLL<ReportRegisterAccess> ReportRegisterAccessBLL
        {
            get
            {
                if (reportRegisterAccessBLL == null)
                {
                    reportRegisterAccessBLL = new ReportRegisterAccessBLL(_userRights, uow, new ReportRegisterAccessValidateRightItem())
                    {
                        IsChangeWithoutSave = true,
                        IsDeleteWithoutSave = true,
                    };
                }
                return reportRegisterAccessBLL;
            }
        }
        #endregion

        #region DAO
        protected IAbstractDAO<ReportInspectorate> reportInspectorateDAO;
        protected IAbstractDAO<ReportInspectorate> ReportInspectorateDAO
        {
            get
            {
                if (reportInspectorateDAO == null)
                {
                    // The DAO is filled from GetCRUDDAO on first use. The Is... methods below cast
                    // it to IReportInspectorateDAO, so the DAO returned by the factory must
                    // implement that interface; otherwise the as-cast yields null and the call
                    // throws.
                    reportInspectorateDAO = GetCRUDDAO();
                }
                return reportInspectorateDAO;
            }


        }
        #endregion
        #region Contructors
        /// <summary>
        /// Параметризованный конструктор
        /// </summary>
        /// <param name="userRights"></param>
        public ReportInspectorateBLL(List<UserRights> userRights, UnitOfWorkBase uow)
            : base(userRights, uow)
        {

        }
        #endregion
        #region AbstractCRUDBLL members
        /// <summary>
        /// The list query and the CRUD operations both get ReportInspectorateDAO from the same
        /// factory.
        /// </summary>
        protected override IAbstractGetAllDAO GetAllDAO()
        {
            return GetDAOFactory().GetDAO<ReportInspectorateDAO>();
        }

        /// <summary>
        /// Lists with no explicit sort are ordered by Name ascending.
        /// </summary>
        protected override SortingValue DefaultSortGetAll()
        {
            return new SortingValue("Name", OrderType.Asc);
        }

        public override IAbstractDAO<ReportInspectorate> GetCRUDDAO()
        {
            return GetDAOFactory().GetDAO<ReportInspectorateDAO>();
        }

        protected override PrepareItemResult<ReportInspectorate> GetNewItemWithMapping(ReportInspectorate jsonItem, ExecuteType executeType, QueryParamDeserialize queryParamDeserialize)
        {
            // The base maps the incoming item first, and if that fails its result is returned
            // unchanged. Errors come back through AddError on the returned result, not as
            // exceptions. Execute types other than Add and Update return the base result as is.
            var result = base.GetNewItemWithMapping(jsonItem, executeType, queryParamDeserialize);

            if (!result.IsSuccessPrepare)
            {
                return result;
            }

            ResultSave resultSave = null;
            var paramValidate = new BaseParamValidate();


            if (executeType == ExecuteType.Add)
            {
                // ReportRegister_Id, Inspectorate_Id and the register's ReportEndDate must all
                // have values here, because Nullable.Value throws InvalidOperationException when
                // they are empty.
                var reportRegister = ReportRegisterBLL.GetById(result.Item.ReportRegister_Id.Value);
                var res = IsCanReportBeCreate(result.Item.ReportRegister_Id.Value, result.Item.Inspectorate_Id.Value, reportRegister.ReportEndDate.Value, reportRegister.ReportDelivered);

                if (!res.IsValidate)
                {
                    result.AddError(res.Message);
                    return result;
                }

                // Each incoming file is linked to the new report before it is saved, so the child
                // BLL's mapping copies that link. The saved copy, not the incoming object, goes
                // into the report's collection, and the first failed save ends the add with its
                // message.
                foreach (var exc in jsonItem.ReportInspectorateExcel)
                {
                    exc.ReportInspectorate = result.Item;
                    resultSave = ReportInspectorateExcelBLL.SaveWithPrepareItem(exc, ExecuteType.Add, queryParamDeserialize, paramValidate);
                    if (!resultSave.IsSaved)
                    {
                        result.AddError(resultSave.Message);
                        return result;
                    }
                    else
                    {
                        result.Item.ReportInspectorateExcel.Add((ReportInspectorateExcel)resultSave.Item);
                    }
                }
                return result;
            }
            else if (executeType == ExecuteType.Update)
            {
                // usExc holds every incoming file, remBdExc holds the files already on the mapped
                // item, and remExc holds the stored files whose Id does not appear in the request.
                // Example: stored Ids are 1 and 2 and incoming Ids are 2 and 0, so file 1 is
                // deleted, file 2 is updated and the file with Id 0 is added.
                List<ReportInspectorateExcel> usExc = new List<ReportInspectorateExcel>();
                List<ReportInspectorateExcel> remExc = new List<ReportInspectorateExcel>();
                List<ReportInspectorateExcel> remBdExc = new List<ReportInspectorateExcel>();
                remBdExc.AddRange(result.Item.ReportInspectorateExcel);
                usExc.AddRange(jsonItem.ReportInspectorateExcel);
                remExc.AddRange(remBdExc.Where(x => !jsonItem.ReportInspectorateExcel.Any(y => y.Id == x.Id)).ToList());

                // Deletions run before saves, and the first failed delete ends the update with its
                // message.
                foreach (var re in remExc)
                {
                    resultSave = ReportInspectorateExcelBLL.DeleteItem(re.Id, paramValidate, queryParamDeserialize);
                    if (!resultSave.IsSaved)
                    {
                        result.AddError(resultSave.Message);
                        return result;
                    }
                }

                foreach (var exc in usExc)
                {
                    exc.ReportInspectorate = result.Item;
                    // An Id of zero or below marks a file that is not stored yet, so it is added;
                    // any positive Id is updated.
                    resultSave = ReportInspectorateExcelBLL.SaveWithPrepareItem(exc, exc.Id <= 0 ? ExecuteType.Add : ExecuteType.Update, queryParamDeserialize, paramValidate);
                    if (!resultSave.IsSaved)
                    {
                        result.AddError(resultSave.Message);
                        return result;
                    }
                    else
                    {
                        // An updated file is the stored row itself and a deleted one has already
                        // left Item's collection, so the collection holds each file once.
                        result.Item.ReportInspectorateExcel.Add((ReportInspectorateExcel)resultSave.Item);
                    }
                }
            }
            return result;
        }

        #endregion
        #region IReportInspectorateBLL<ReportInspectorate> members
        /// <summary>
        /// Проверка, может ли быть создан отчёт инспекции для заданного отчёта реестра
        /// </summary>
        /// <param name="reportRegisterId">идентификатор отчёта реестра</param>
        /// <param name="inspectorateId">идентификатор инспекции</param>
        /// <returns></returns>
        public ValidateResult IsCanReportBeCreate(long reportRegisterId, long inspectorateId, DateTime reportEndDate, bool wasReportPass)
        {
            // The result starts as valid and stops at the first failed check, so the caller gets
            // at most one message.
            var result = new ValidateResult() { IsValidate = true };
            //Проверить есть ли уже отчёт от этой инспекции 
            if (IsReportForInspectorateExist(reportRegisterId, inspectorateId))
            {
                result.AddError("Отчёт для данной инспекции уже создан.");
                return result;
            }

            //Проверить есть ли право доступа к отчёту у данной инспекции
            if (!ReportRegisterAccessBLL.IsAccessToReportExist(reportRegisterId, inspectorateId))
            {
                result.AddError("У данной инспекции отсутствует право доступа к данному отчёту.");
                return result;
            }

            //Если период предоставления истёк, отчёты создать нельзя
            if (reportEndDate < DateTime.Now)
            {
                // This is reached when reportEndDate is earlier than the current local time; an
                // end date equal to now or later passes. Example: a register report that ended
                // yesterday is refused here, provided no report exists yet and access is granted.
                result.AddError("Создание отчётов инспекции по данному отчёту запрещено, т . к . истёк период предоставления отчёта.");
                return result;
            }

            // When called from GetNewItemWithMapping, wasReportPass is the register report's
            // ReportDelivered flag; true blocks creation even before the deadline.
            if (wasReportPass)
            {
                result.AddError("Создание отчётов инспекции по данному отчёту запрещено, т.к. он имеет активный статус \"Отчёт сдан\".");
                return result;
            }

            return result;            
        }

        /// <summary>
        /// Проверка на наличие отчётов инспекций  к данному отчёту реестра
        /// </summary>
        /// <param name="reportRegisterId"></param>
        /// <returns></returns>
        public bool IsReportExist(long reportRegisterId)
        {
            // Unlike IsReportForInspectorateExist, this takes only the register report Id, and the
            // answer comes entirely from the DAO.
            return (ReportInspectorateDAO as IReportInspectorateDAO).IsReportExist(reportRegisterId);
        }

        /// <summary>
        /// Проверка на наличие отчёта для конкретной инспекции
        /// </summary>
        /// <param name="reportRegisterId"></param>
        /// <param name="inspectorateId"></param>
        /// <returns></returns>
        public bool IsReportForInspectorateExist(long reportRegisterId, long inspectorateId)
        {
            // IsCanReportBeCreate uses this as its first check, so a second report from the same
            // inspectorate for one register report is refused before access or dates are looked
            // at.
            return (ReportInspectorateDAO as IReportInspectorateDAO).IsReportForInspectorateExist(reportRegisterId, inspectorateId);
        }

        /// <summary>
        /// Проверка файла на доступность для скачивания
        /// </summary>
        /// <param name="filePath">Путь к файлу</param>
        /// <returns>TRUE - файл существует/доступен; FALSE - файл не существует/недоступен</returns>
        public bool ReciveFile(string filePath, out string error, MemoryStream memoryStream)
        {
            // The DAO fills error and decides what is written to memoryStream; this method only
            // forwards the arguments and returns the DAO's result.
            return (ReportInspectorateDAO as IReportInspectorateDAO).ReciveFile(filePath, out error, memoryStream);
        }
        #endregion
    }
}
