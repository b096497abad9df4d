/*
 * Business rules for report register records, built on the generic CRUD base. On save, it fills
 * the begin and end dates from Month, Quater and Year query parameters according to PeriodType. It
 * blocks deletion while inspectorate reports exist for the record. It also syncs the record's
 * ReportRegisterAccess children through a helper BLL that is created lazily and shares this
 * instance's user rights and unit of work. Validation adds two checks: at most one Roczny report
 * per year and template, and a continue question when a Miesieczny report skips earlier months of
 * its year.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IS.DaldeNia.BLL.NSI.Interface.Reports;
using IS.DaldeNia.BLL.NSI.Validate.Reports;
using IS.DaldeNia.Core.Data;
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
using IS.DaldeNia.Platform.DAL.Common;

namespace IS.DaldeNia.BLL.NSI.Reports
{
    public class ReportRegisterBLL : AbstractCRUDBLL<ReportRegister>, IReportRegisterBLL<ReportRegister>
    {
        #region Поля
        /// <summary>
        /// Backing fields stay null until the virtual properties below first create them, so each
        /// helper BLL is built at most once per instance.
        /// </summary>
        protected IReportInspectorateBLL<ReportInspectorate> reportInspectorateBLL;
        protected IReportRegisterAccessBLL<ReportRegisterAccess> reportRegisterAccessBLL;

        /// <summary>
        /// Creates the inspectorate BLL with the same user rights and unit of work as this
        /// instance, with its change and delete without-save flags set. Only its IsReportExist
        /// check is used here.
        /// </summary>
        protected virtual IReportInspectorateBLL<ReportInspectorate> ReportInspectorateBLL
        {
            get 
            {
                if (reportInspectorateBLL == null)
                {
                    reportInspectorateBLL = new ReportInspectorateBLL(_userRights, uow)
                    {
                        IsChangeWithoutSave = true, IsDeleteWithoutSave = true
                    };
                }

                return reportInspectorateBLL;
            }
        }

        /// <summary>
        /// Same lazy pattern for the access child BLL, with a ReportRegisterAccessValidateRightItem
        /// rights checker. GetNewItemWithMapping uses it to add, update and delete child records.
        /// </summary>
        protected virtual IReportRegisterAccessBLL<ReportRegisterAccess> ReportRegisterAccessBLL
        {
            get
            {
                if (reportRegisterAccessBLL == null)
                {
                    reportRegisterAccessBLL = new ReportRegisterAccessBLL(_userRights, uow,
                        new ReportRegisterAccessValidateRightItem())
                    {IsChangeWithoutSave = true, IsDeleteWithoutSave = true};
                }

                return reportRegisterAccessBLL;
            }
        }

        protected IAbstractDAO<ReportRegister> reportRegisterDAO;
        /// <summary>
        /// The cached CRUD DAO is cast to IReportRegisterDAO for the report-specific queries. If
        /// the factory's object lacks that interface, the cast throws InvalidCastException.
        /// </summary>
        protected IAbstractDAO<ReportRegister> ReportRegisterDAO
        {
            get
            {
                if (reportRegisterDAO == null)
                {
                    reportRegisterDAO = GetCRUDDAO();
                }

                return reportRegisterDAO;
            }
        }
        #endregion

        #region constructors
        public ReportRegisterBLL(List<UserRights> userRights, UnitOfWorkBase uow)
            : base(userRights, uow)
        {
        }

        public ReportRegisterBLL(List<UserRights> userRights, UnitOfWorkBase uow,
            ICheckRightItem checkRightItem)
            : base(userRights, uow, checkRightItem)
        {
        }
        #endregion

        #region Implementation abstract method
        /// <summary>
        /// Listing and CRUD (GetCRUDDAO below) both request the same ReportRegisterDAO type from
        /// the factory.
        /// </summary>
        protected override IAbstractGetAllDAO GetAllDAO()
        {
            return GetDAOFactory().GetDAO<ReportRegisterDAO>();
        }

        /// <summary>
        /// When no sort is given, lists are ordered by Name ascending.
        /// </summary>
        protected override SortingValue DefaultSortGetAll()
        {
            return new SortingValue("Name", OrderType.Asc);
        }
        #endregion

        #region ICRUD
        public override IAbstractDAO<ReportRegister> GetCRUDDAO()
        {
            return GetDAOFactory().GetDAO<ReportRegisterDAO>();
        }
        #endregion

        #region Save

        /// <summary>
        /// Спец. обработка при сохранении объекта
        /// </summary>
        /// <param name="jsonItem"></param>
        /// <param name="executeType"></param>
        /// <param name="queryParamDeserialize"></param>
        /// <returns></returns>
        protected override PrepareItemResult<ReportRegister> GetNewItemWithMapping(ReportRegister jsonItem, ExecuteType executeType,
            QueryParamDeserialize queryParamDeserialize)
        {
            // The delete guard runs before base mapping. If ReportInspectorateBLL reports an
            // existing inspectorate report for this Id, the incoming item is returned with an
            // error and base mapping is never called.
            PrepareItemResult<ReportRegister> result = null;

            if (executeType == ExecuteType.Delete 
                && ReportInspectorateBLL.IsReportExist(jsonItem.Id))
            {
                result = new PrepareItemResult<ReportRegister>{Item = jsonItem};
                result.AddError("Удаление данного отчёта запрещено, т . к . по нему имеются отчёты инспекций.");
                return result;
            }

            // A failed base preparation is returned unchanged, so neither the dates nor the
            // children are touched.
            result = base.GetNewItemWithMapping(jsonItem, executeType, queryParamDeserialize);
            if (!result.IsSuccessPrepare)
                return result;
            else
            {
                ResultSave resultSave = null;
                // One BaseParamValidate instance is shared by every child save and delete in this
                // call.
                var baseParamValidate = new BaseParamValidate();
                #region Дата с помощью селекторов на клиенте
                // An absent parameter becomes 0. The guards below treat 0 as not given and leave
                // the dates as base mapping set them.
                int month = queryParamDeserialize.GetInt("Month") ?? 0;
                int quater = queryParamDeserialize.GetInt("Quater") ?? 0;
                int year = queryParamDeserialize.GetInt("Year") ?? 0;
                // Other period types keep the base-mapped dates.
                switch (result.Item.PeriodType)
                {
                    case (int)ED.PeriodTypeNSI.Miesieczny:
                        if (month > 0 && year > 0)
                        {
                            // Month 2 of a leap year gives day 1 through day DaysInMonth = 29.
                            result.Item.BeginDate = new DateTime(year, month, 1);
                            result.Item.EndDate = new DateTime(year, month,
                                DateTime.DaysInMonth(year, month));
                        }    
                        break;
                    case (int)ED.PeriodTypeNSI.Kwartalny:
                        if (quater > 0 && year > 0)
                        {
                            // Quarter q covers months 3q-2 to 3q. For example, q = 2 gives 1 April
                            // to DaysInMonth(year, 6) = 30 June.
                            result.Item.BeginDate = new DateTime(year, quater * 3 - 2, 1);
                            result.Item.EndDate = new DateTime(year, quater * 3,
                                DateTime.DaysInMonth(year, quater * 3));
                        }      
                        break;
                    case (int)ED.PeriodTypeNSI.Roczny:
                        if (year > 0)
                        {
                            result.Item.BeginDate = new DateTime(year, 1, 1);
                            result.Item.EndDate = new DateTime(year, 12, 31);
                        }
                        break;
                }
                #endregion

                // For Add, each incoming access record is saved as new with empty query
                // parameters. The first failure copies its message into the result and stops the
                // loop. Each saved item is appended to the mapped item's collection.
                if (executeType == ExecuteType.Add)
                {
                    foreach (var reportRegisterAccess in jsonItem.ReportRegisterAccess)
                    {
                        resultSave = ReportRegisterAccessBLL.SaveWithPrepareItem(reportRegisterAccess, ExecuteType.Add,
                            new QueryParamDeserialize(string.Empty), baseParamValidate);
                        if (!resultSave.IsSaved)
                        {
                            result.AddError(resultSave.Message);
                            return result;
                        }
                        result.Item.ReportRegisterAccess.Add((ReportRegisterAccess)resultSave.Item);
                    }
                    return result;
                }

                if (executeType == ExecuteType.Update)
                {
                    #region Сложная обработка, когда текущие данные и новые данные отличаются
                    // For Update, child records are matched by Id. Current records missing from
                    // the incoming list are deleted first, then every incoming record is saved.
                    // For example, current Ids {1, 2} and incoming Ids {2, 0} give: delete 1,
                    // update 2, add the record with Id 0.
                    var newCollectionReportRegisterAccess = new List<ReportRegisterAccess>();
                    var deleteCollectionReportRegisterAccess = new List<ReportRegisterAccess>();

                    var curCollectionReportRegisterAccess = new List<ReportRegisterAccess>();
                    // Snapshot of the children on the mapped item before any change; the delete
                    // set is computed from this copy.
                    curCollectionReportRegisterAccess.AddRange(result.Item.ReportRegisterAccess);
                    //Получить новые данные
                    newCollectionReportRegisterAccess.AddRange(jsonItem.ReportRegisterAccess);
                    //Получить все, что нужно удалить
                        deleteCollectionReportRegisterAccess.AddRange(
                            curCollectionReportRegisterAccess
                                .Where(x => !jsonItem.ReportRegisterAccess.Any(y => y.Id == x.Id)).ToList());
                    //Удаление записей ReportRegisterAccess, которых нет в новых данных
                    foreach (var reportRegisterAccess in deleteCollectionReportRegisterAccess)
                    {
                        // Deletes receive the parent's queryParamDeserialize, while the saves
                        // below pass an empty one.
                        resultSave = ReportRegisterAccessBLL.DeleteItem(reportRegisterAccess.Id, baseParamValidate,
                            queryParamDeserialize);
                        if (!resultSave.IsSaved)
                        {
                            result.AddError(resultSave.Message);
                            return result;
                        }
                    }

                    foreach (var reportRegisterAccess in newCollectionReportRegisterAccess)
                    {
                        // An Id of zero or less marks a record that is not yet stored, so it is
                        // added; any positive Id is updated.
                        resultSave = ReportRegisterAccessBLL.SaveWithPrepareItem(reportRegisterAccess,
                            reportRegisterAccess.Id <= 0 ? ExecuteType.Add : ExecuteType.Update,
                            new QueryParamDeserialize(string.Empty), baseParamValidate);
                        if (!resultSave.IsSaved)
                        {
                            result.AddError(resultSave.Message);
                            return result;
                        }
                        // Saved children are appended to result.Item.ReportRegisterAccess, the
                        // collection the snapshot above was taken from.
                        result.Item.ReportRegisterAccess.Add((ReportRegisterAccess)resultSave.Item);
                    }

                    #endregion
                }
                
            }

            // A delete that passes the guard reaches this point with the base result, plus dates
            // when the parameters fit the period type.
            return result;
        }

        /// <summary>
        /// Дополнительная валидация при сохранении объекта (расширяет валидацию базового класса)
        /// </summary>
        /// <param name="item"></param>
        /// <param name="baseParamValidate"></param>
        /// <returns></returns>
        public override ValidateResult IsValidate(ReportRegister item, BaseParamValidate baseParamValidate)
        {
            // Base validation runs first; the extra checks are skipped if it already failed.
            ValidateResult validateResult = base.IsValidate(item, baseParamValidate);
            if (!validateResult.IsValidate)
                return validateResult;

            //Для годовых отчётов должен быть только один отчёт
            //при сохранении запись нового отчёта
            if (item.PeriodType == (int)ED.PeriodTypeNSI.Roczny )
            {
                // The year comes from BeginDate.Value, so a Roczny item without a begin date
                // throws InvalidOperationException here. Year, template and the item's own Id go
                // to the DAO, and an existing match becomes a blocking error.
                if (((IReportRegisterDAO)ReportRegisterDAO).GetYearReportExist(item.BeginDate.Value.Year, item.ReportTemplate_Id, item.Id))
                {
                    validateResult.AddError("Отчёт по выбранному шаблону для данного периода уже существует.");
                    return validateResult;
                }
            }
            //Для месячных отчётов к сохранению нельзя добавить отчёт за предыдущие периоды,
            //эти периоды должны быть заполнены
            if (item.PeriodType == (int) ED.PeriodTypeNSI.Miesieczny)
            {
                // This compares the month before BeginDate with the highest used month of that
                // year. For example, a May report with used months {1, 2} gives 4 > 2, so the
                // question is raised; with {1..4} it is not. A January report gives 0, which never
                // exceeds the minimum of 0 returned by GetCollectionUsedMonths.
                if (item.BeginDate.Value.Month -1 > GetCollectionUsedMonths(item.BeginDate.Value.Year, item.ReportTemplate_Id, item.Id).Max())
                {
                    // The gap is raised as a continue question with id 1 through
                    // ValidateResultCheckQuery, not as a plain error.
                    ValidateResultCheckQuery.IsTrueAnswerOrAddQuestion(validateResult,
                        new QuestionMessage(1,
                            "Для данного отчёта не заполнены более ранние периоды, данные с начала года могут быть рассчитаны некорректно." +
                            Environment.NewLine   +"Продолжить?"));
                }
            }
            return validateResult;
        }

        /// <summary>
        /// Проверка заполнения отчётов других периодов
        /// Используется в интерфейсе (запрос данных из БД)
        ///  для регистрации нового отчёта(добавление по шаблону за определенный период)
        ///  определяет, было ли сдано хоть что-то для данного шаблона и текущего года
        /// </summary>
        /// <param name="year">Год, в котором ведётся регистрация</param>
        /// <param name="reportTemplateId">Код шаблона</param>
        /// <param name="Id"></param>
        /// <returns></returns>
        public List<int> GetCollectionUsedMonths(int year, long? reportTemplateId, long Id)
        {
            // The DAO receives the year, the template and the Id of the record being registered.
            var result = ((IReportRegisterDAO)ReportRegisterDAO).GetCollectionUsedMonths(year, reportTemplateId, Id);
            // An empty DAO list is replaced by {0}, meaning no month used, so callers can call
            // Max() without an empty-sequence exception.
            if (result.Count <= 0)
                return new List<int>{0};
            return result;
        }

        /// <summary>
        /// Существуют ли отчёты по выбранному шаблону отчета
        /// </summary>
        /// <param name="reportTemplateId"></param>
        /// <returns></returns>
        public bool IsReportExist(long reportTemplateId)
        {
            // A direct pass-through to the DAO query for the given template Id.
            return ((IReportRegisterDAO)ReportRegisterDAO).IsReportExist(reportTemplateId);
        }

        /// <summary>
        /// Был ли хотя бы один период для данного шаблона отчёта
        /// </summary>
        /// <param name="reportTemplateId"></param>
        /// <returns></returns>
        public bool IsReportWasPassed(long reportTemplateId)
        {
            // A direct pass-through to the DAO's IsReportWasPassed query for the given template
            // Id.
            return ((IReportRegisterDAO)ReportRegisterDAO).IsReportWasPassed(reportTemplateId);
        }
        #endregion
    }
}
