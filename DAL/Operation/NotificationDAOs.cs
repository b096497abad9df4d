using System;
using System.Linq;
using IS.DaldeNia.Platform.Core.Data;
using IS.DaldeNia.Platform.DAL.Common;

namespace IS.DaldeNia.DAL.Operation
{
    public interface INotificationDAO
    {
        /// <summary>
        /// Notifies every inspector of the inspectorate (every inspector when none is given; only
        /// administrators with isAdmin) who is not deleted, and stores the notifications. With
        /// checkDuplicate an inspector who got the same text and type in the last
        /// duplicateCheckDays days is left out.
        /// </summary>
        void AddNotificationForInspectorate(long? inspectorateId, string text, long typeNotificationConst, string typeForGroup,
            bool checkDuplicate, int? duplicateCheckDays, bool isAdmin);
    }

    public class NotificationDAO : AbstractDAO<Notification>, INotificationDAO
    {
        public NotificationDAO(UnitOfWorkBase uow) : base(uow) { }

        public void AddNotificationForInspectorate(long? inspectorateId, string text, long typeNotificationConst, string typeForGroup,
            bool checkDuplicate, int? duplicateCheckDays, bool isAdmin)
        {
            var since = DateTime.Now.AddDays(-(duplicateCheckDays ?? 1));
            var inspectors = Context.Set<Inspector>()
                .Where(x => (inspectorateId == null || x.Inspectorate_Id == inspectorateId) && x.IsUserDeleted != true && (!isAdmin || x.IsAdministrator))
                .ToList();
            foreach (var inspector in inspectors)
            {
                if (checkDuplicate && Set.Any(x => x.Inspector_Id == inspector.Id && x.Text == text
                    && x.NotificationType_Id == typeNotificationConst && x.CreationDate >= since))
                {
                    continue;
                }

                var notification = Create();
                notification.Inspector_Id = inspector.Id;
                notification.Inspectorate_Id = inspector.Inspectorate_Id;
                notification.Text = text;
                notification.NotificationType_Id = typeNotificationConst;
                notification.Type = typeForGroup;
                notification.IsRead = false;
                notification.CreationDate = DateTime.Now;
            }

            _unitOfWork.SaveChanges();
        }
    }

    /// <summary>
    /// Notifications as listed; a period bounds CreationDate.
    /// </summary>
    public class RegisterNotificationViewNewDAO : AbstractDAO<Notification>
    {
        public RegisterNotificationViewNewDAO(UnitOfWorkBase uow) : base(uow) { }

        protected override string DateField
        {
            get { return "CreationDate"; }
        }
    }
}
