/*
 * Creates, lists and updates notifications, and fans a newly created notification out to every
 * active inspector of one or all inspectorates. On add, GetNewItemWithMapping stamps the sender's
 * inspector, inspectorate, creation time and unread state. SaveContext then saves that original
 * and, only for a new record, creates one copy per recipient that points back to it through
 * NotificationParent_Id. Listing fills missing date bounds and sorts newest first.
 * SetIsReadNotification lets only the addressed inspector mark an unread notification as read.
 */
namespace IS.DaldeNia.BLL.NSI
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using IS.DaldeNia.DAL.Operation;
    using IS.DaldeNia.Platform.BLL;
    using IS.DaldeNia.Platform.BLL.Common;
    using IS.DaldeNia.Platform.BLL.Interface;
    using IS.DaldeNia.Platform.BLL.Param;
    using IS.DaldeNia.Platform.Common;
    using IS.DaldeNia.Platform.Core.Data;
    using IS.DaldeNia.Platform.Core.Data.Consts;
    using IS.DaldeNia.Platform.Core.Data.Enum;
    using IS.DaldeNia.Platform.Core.Data.Infrastructure.ParamQuery;
    using IS.DaldeNia.Platform.DAL.Common;

    public class NotificationBLL : AbstractCRUDBLL<Notification, RegisterQueryParam>
    {
        /// <summary>
        /// Set at construction. When true, the broadcast to all inspectorates uses
        /// GetAllWithoutZeroInspectorate instead of GetAll.
        /// </summary>
        private bool _isMainInspection;
        private IAbstractDAO<Notification> notificationDAO;

        public NotificationBLL(List<UserRights> userRights, UnitOfWorkBase uow, bool IsMainInspection) : base(userRights, uow)
        {
            this._isMainInspection = IsMainInspection;
        }

        protected override IAbstractGetAllDAO GetAllDAO()
        {
            return this.GetDAOFactory().GetDAO<RegisterNotificationViewNewDAO, IAbstractGetAllDAO>();
        }

        public override IAbstractDAO<Notification> GetCRUDDAO()
        {
            return this.GetDAOFactory().GetDAO<NotificationDAO, IAbstractDAO<Notification>>();
        }

        /// <summary>
        /// Caches the CRUD DAO on first use. Only AddNotificationForInspectorate reads it, while
        /// SaveContext asks GetCRUDDAO directly.
        /// </summary>
        private IAbstractDAO<Notification> NotificationDAO
        {
            get
            {
                if (this.notificationDAO == null)
                {
                    this.notificationDAO = this.GetCRUDDAO();
                }

                return this.notificationDAO;
            }
        }

        public override ValidateResult IsValidate(Notification item, BaseParamValidate baseParamValidate)
        {
            ValidateResult result = base.IsValidate(item, baseParamValidate);
            // Both checks run independently, so a notification with neither a type nor text gets
            // two errors.
            if (!item.NotificationType_Id.HasValue)
            {
                result.AddError("Выберите тип уведомления.");
            }

            if (string.IsNullOrEmpty(item.Text))
            {
                result.AddError("Введите сообщение.");
            }

            return result;
        }

        protected override IS.DaldeNia.Platform.BLL.Infrastructure.PrepareItemResult<Notification> GetNewItemWithMapping(Notification jsonItem, ExecuteType executeType, QueryParamDeserialize queryParamDeserialize)
        {
            var result = base.GetNewItemWithMapping(jsonItem, executeType, queryParamDeserialize);
            if (result.IsSuccessPrepare && executeType == ExecuteType.Add)
            {
                // The original is addressed to its own sender, who is also recorded as
                // InspectorSent_Id. Other inspectors receive the copies made in SaveContext.
                result.Item.Inspector_Id = Current.Inspector_Id;
                result.Item.InspectorSent_Id = Current.Inspector_Id;
                result.Item.Inspectorate_Id = Current.Inspectorate_Id;
                result.Item.IsRead = false;
                result.Item.CreationDate = DateTime.Now;
                result.Item.Type = NotificationTypeForGroupingConst.ForInspection;
            }

            return result;
        }

        protected override BaseQueryParam SetDefaultValuesBaseQueryParamForGetAll(BaseQueryParam param)
        {
            if (!(param is RegisterQueryParam))
            {
                throw new Exception("param не является типом RegisterQueryParam.");
            }

            RegisterQueryParam tmpParam = (RegisterQueryParam)param;
            // Missing bounds widen the range: no start date becomes DateHelper.GtnBeginDate and no
            // end date becomes the end of today. Given dates are stretched to the start and end of
            // their days, so a StartDate and EndDate on the same day cover that whole day.
            tmpParam.StartDate = tmpParam.StartDate.HasValue ? DateHelper.StartOfDay(tmpParam.StartDate) : DateHelper.GtnBeginDate;
            tmpParam.EndDate = tmpParam.EndDate.HasValue ? DateHelper.EndOfDay(tmpParam.EndDate) : DateHelper.EndOfDay(DateTime.Today);

            return base.SetDefaultValuesBaseQueryParamForGetAll(tmpParam);
        }

        protected override IS.DaldeNia.Platform.BLL.Infrastructure.Enum.SortingValue DefaultSortGetAll()
        {
            // Lists show the newest notifications first.
            return new IS.DaldeNia.Platform.BLL.Infrastructure.Enum.SortingValue("CreationDate", IS.DaldeNia.Platform.BLL.Infrastructure.Enum.OrderType.Desc);
        }

        protected override ResultSave SaveContext(Notification item, ResultSave resultSave, QueryParamDeserialize queryParamDeserialize)
        {
            // The original must be saved first; copies are only sent when that save of a new
            // notification reports success, not when a stored one is changed (marked read).
            bool isNew = item.Id == 0;
            base.SaveContext(item, resultSave, queryParamDeserialize);

            if (resultSave.IsSaved && isNew)
            {
                try
                {
                    // A missing inspectorateId, 0 or -1 all mean every inspectorate; any other
                    // value selects just that one.
                    long? selectedInspectorateId = queryParamDeserialize.GetLong("inspectorateId");

                    List<Inspectorate> inspectorates = new List<Inspectorate>();
                    List<Inspector> inspectors = new List<Inspector>();
                    if (!selectedInspectorateId.HasValue || selectedInspectorateId == 0 || selectedInspectorateId == -1)
                    {
                        inspectorates = this._isMainInspection ? this.GetInspectorateDAO().GetAllWithoutZeroInspectorate() : this.GetInspectorateDAO().GetAll();
                    }
                    else
                    {
                        inspectorates.Add(this.GetInspectorateDAO().GetById(selectedInspectorateId.Value));
                    }

                    var notificationDAO = this.GetCRUDDAO();
                    var inspectorDAO = this.GetInspectorDAO();
                    foreach (Inspectorate inspectorate in inspectorates)
                    {
                        // Recipients are every inspector of the inspectorate except the current
                        // user, so the sender never gets their own copy.
                        foreach (Inspector inspector in inspectorDAO.GetByInspectorateId(inspectorate.Id).Where(x => !(x.Id == CurrentUserInspector.Id)).ToList())
                        {
                            // Inspectors whose user is marked deleted get no copy. A null flag
                            // counts as not deleted.
                            if (inspector.IsUserDeleted == true)
                            {
                                continue;
                            }

                            Notification newItem = notificationDAO.Create();
                            newItem.Text = item.Text;
                            newItem.CreationDate = item.CreationDate;
                            newItem.IsRead = false;
                            newItem.Inspector_Id = inspector.Id;
                            newItem.NotificationType_Id = item.NotificationType_Id;
                            newItem.Inspectorate_Id = inspectorate.Id;
                            newItem.InspectorSent_Id = item.Inspector_Id;
                            // item.Id is read after the base save, so each copy links to the
                            // stored original. A copy inherits the original's creation time rather
                            // than taking a new one.
                            newItem.NotificationParent_Id = item.Id;
                            newItem.Type = item.Type;
                        }
                    }

                    // No copy is saved inside the loops; this one call after them is the only save
                    // step for all copies.
                    this.uow.SaveChangesWithoutCheck();
                }
                catch (Exception exp)
                {
                    // A failure here is reported on resultSave and not rethrown, and it happens
                    // after the base save of the original has already run.
                    resultSave.SetError("Ошибка отправки уведомлений по списку пользователей. " + ExceptionHelper.GetFullMessage(exp));
                }
            }

            return resultSave;
        }

        /// <summary>
        /// Passes every argument unchanged to the cached DAO, which must implement INotificationDAO
        /// for the cast to succeed. Duplicate checking is off unless asked for.
        /// </summary>
        public void AddNotificationForInspectorate(long? inspectorateId, string text, long typeNotificationConst, string typeForGroup, bool checkDuplicate = false, int? duplicateCheckDays = 1, bool isAdmin = false)
        {
            ((INotificationDAO)this.NotificationDAO).AddNotificationForInspectorate(inspectorateId, text, typeNotificationConst, typeForGroup, checkDuplicate, duplicateCheckDays, isAdmin);
        }

        public ResultSave SetIsReadNotification(long? id)
        {
            ResultSave result = new ResultSave();
            try
            {
                // A null id returns an empty result without any lookup or save.
                if (!id.HasValue)
                {
                    return result;
                }

                Notification item = this.GetById(id.Value, ExecuteType.Update);
                // The record is saved only when the notification is unread (IsRead null or false)
                // and addressed to the current user. In every other case the call reports success
                // without changing anything, so calling it again on a read notification still
                // returns IsSaved true.
                if ((!item.IsRead.HasValue || !item.IsRead.Value) && item.Inspector_Id == CurrentUserInspector.Id)
                {
                    item.IsRead = true;
                    result = this.SaveWithPrepareItem(item, ExecuteType.Update, new QueryParamDeserialize(string.Empty), new BaseParamValidate());
                }
                else
                {
                    result.IsSaved = true;
                }
            }
            catch (Exception exp)
            {
                // Errors are returned with the exception's message only, not its full inner chain.
                result.SetError(exp.Message);
            }

            return result;
        }
    }
}
