/*
 * Exercises notification sending and reading, delegation of rights and task services against a
 * test database. Send saves a notification through NotificationBLL the way a form does. Notes
 * reads everything back in insertion order, and CopiesOf picks out the per-addressee copies.
 * Delegate and AddTask seed rows through the shared uow. Each test signs an inspector in before
 * building a service, and the assertions show that sender, addressee and inspectorate are taken
 * from that signed-in inspector. Where a test builds a service on new UnitOfWork(false), it works
 * through another context than the one that seeded the rows, so only saved state is seen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IS.DaldeNia.BLL.NSI;
using IS.DaldeNia.BLL.NSI.InspectorBLL;
using IS.DaldeNia.BLL.NSI.TasksGtn;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.DAL.Common;
using IS.DaldeNia.Platform.BLL;
using IS.DaldeNia.Platform.BLL.Param;
using IS.DaldeNia.Platform.Core.Data;
using IS.DaldeNia.Platform.Core.Data.Consts;
using IS.DaldeNia.Platform.Core.Data.Enum;
using IS.DaldeNia.Platform.Core.Data.Infrastructure.ParamQuery;
using Xunit;

namespace IS.DaldeNia.Tests
{
    public class NotificationAndTaskTests : DatabaseTest
    {
        /// <summary>
        /// Saves one notification as an Add and returns the ResultSave, so tests can read Message
        /// or Item. When no item is given, a type 1 notification with the text is built. The query
        /// string is deserialized as the request parameters, for example {"inspectorateId": 8}.
        /// isMain goes to the NotificationBLL constructor and changes who receives copies, as
        /// BroadcastCopiesGoToOtherLiveInspectors shows.
        /// </summary>
        private ResultSave Send(bool isMain, string text, string query = "", Notification item = null)
        {
            return new NotificationBLL(rights, uow, isMain).SaveWithPrepareItem(item ?? new Notification { NotificationType_Id = 1, Text = text },
                ExecuteType.Add, new QueryParamDeserialize(query), new BaseParamValidate());
        }

        private static List<Notification> Notes()
        {
            // Ordering by Id keeps insertion order, so tests can index rows, with ids[0] being the
            // first one saved.
            return Read(db => db.Set<Notification>().OrderBy(x => x.Id).ToList());
        }

        private static long[] CopiesOf(string text)
        {
            // Copies differ from the original only by having NotificationParent_Id set. The
            // addressee ids are sorted so the assertions do not depend on the order rows were
            // inserted.
            return Notes().Where(x => x.Text == text && x.NotificationParent_Id != null).Select(x => x.Inspector_Id.Value).Order().ToArray();
        }

        private void Delegate(Inspector owner, params Inspector[] recipients)
        {
            // Each call stores one DelegatedRights row from the owner to all listed recipients and
            // saves it at once.
            uow.Context.Add(new DelegatedRights { InspectorOwner = owner, InspectorRecipient = recipients.ToList() });
            uow.SaveChanges();
        }

        private TaskGtn AddTask(Inspector inspector, string text, DateTime date, params long[] statusTypes)
        {
            var task = new TaskGtn { Inspector_Id = inspector.Id, Text = text, Date = date,
                TaskGtnStatus = statusTypes.Select(x => new TaskGtnStatus { Date = date.AddMinutes(x), TaskStatusType_Id = x }).ToList() };
            uow.Context.Add(task);
            uow.SaveChanges();
            return task;
        }

        [Fact]
        public void NewNotificationIsStampedAndNeedsTypeAndText()
        {
            var home = AddInspectorate(3);
            var sender = SignIn(AddInspector(home, "A"));

            // No NotificationType_Id gives the type-missing message, and the default item built
            // from a null text gives the text-missing message. Assert.Single below shows neither
            // failed save stored a row.
            Assert.Contains("Выберите тип уведомления.", Send(false, null, "", new Notification { Text = "t" }).Message);
            Assert.Contains("Введите сообщение.", Send(false, null).Message);
            // The caller's Inspector_Id, IsRead and Type are deliberately wrong. The assertion
            // below shows the save overwrites them: addressee and sender become the signed-in
            // inspector, IsRead becomes false and Type becomes the ForInspection constant.
            Send(false, null, "", new Notification { NotificationType_Id = 1, Text = "t", Inspector_Id = 99, IsRead = true, Type = "x" });

            var n = Assert.Single(Notes());
            Assert.Equal((sender.Id, sender.Id, home.Id, false, NotificationTypeForGroupingConst.ForInspection),
                (n.Inspector_Id.Value, n.InspectorSent_Id.Value, n.Inspectorate_Id.Value, n.IsRead.Value, n.Type));
            Assert.True(DateTime.Now - n.CreationDate < TimeSpan.FromMinutes(1));
        }

        [Fact]
        public void BroadcastCopiesGoToOtherLiveInspectors()
        {
            var main = AddInspectorate(0);
            var north = AddInspectorate(7);
            var south = AddInspectorate(8);
            var first = AddInspector(north, "A");
            // A user-deleted inspector must never receive a copy.
            AddInspector(north, "X").IsUserDeleted = true;
            var southern = AddInspector(south, "B");
            var colleague = AddInspector(main, "C");
            var sender = SignIn(AddInspector(main, "D"));

            // With isMain and no query, copies go only to first and southern. The deleted
            // inspector, the sender and colleague, who shares the sender's inspectorate, get none.
            var original = (Notification)Send(true, "all").Item;
            // inspectorateId narrows the copies to that one inspectorate, so only southern
            // receives one.
            Send(true, "south", "{\"inspectorateId\": " + south.Id + "}");
            // Without isMain and with inspectorateId -1, every live inspector other than the
            // sender gets a copy, including colleague from the sender's own inspectorate.
            Send(false, "main", "{\"inspectorateId\": -1}");

            Assert.Equal(first.Id, original.Id);
            Assert.Equal(new[] { first.Id, southern.Id }, CopiesOf("all"));
            Assert.Equal(new[] { southern.Id }, CopiesOf("south"));
            Assert.Equal(new[] { first.Id, southern.Id, colleague.Id }, CopiesOf("main"));
            // Every copy points back to the returned original as its parent, keeps the sender and
            // starts unread.
            Assert.All(Notes().Where(x => x.Text == "all" && x.Id != original.Id),
                x => Assert.True(x.NotificationParent_Id == original.Id && x.InspectorSent_Id == sender.Id && x.IsRead == false));
        }

        [Fact]
        public void OnlyTheAddresseeMarksANotificationRead()
        {
            var home = AddInspectorate(3);
            SignIn(AddInspector(home, "A"));
            var addressee = AddInspector(home, "B");
            // With nobody else in other inspectorates, this stores the original addressed to the
            // sender plus one copy for the addressee, so Notes holds two rows.
            Send(false, "t");
            var ids = Notes().Select(x => x.Id).ToList();
            SignIn(addressee);
            var bll = new NotificationBLL(rights, new UnitOfWork(false), false);

            // Marking the sender's row still reports IsSaved, but the check below shows it stays
            // unread. A null id is refused with no message.
            var ofSender = bll.SetIsReadNotification(ids[0]);
            var own = bll.SetIsReadNotification(ids[1]);
            var none = bll.SetIsReadNotification(null);

            Assert.True(ofSender.IsSaved && own.IsSaved && !none.IsSaved && none.Message == null);
            Assert.Equal(new bool?[] { false, true }, Notes().Select(x => x.IsRead));
        }

        [Fact]
        public void NotificationListCoversWholeDaysNewestFirst()
        {
            SignIn(AddInspector(AddInspectorate(3), "A"));
            var yesterday = DateTime.Today.AddDays(-1);
            // Offsets are counted from yesterday's midnight. am is yesterday 01:00, pm yesterday
            // 23:00, now today 06:00, old about eight days back, and next tomorrow 00:00.
            foreach (var (text, hours) in new[] { ("am", 1), ("now", 30), ("old", -200), ("pm", 23), ("next", 48) })
            {
                uow.Context.Add(new Notification { Text = text, CreationDate = yesterday.AddHours(hours) });
            }
            uow.SaveChanges();
            var bll = new NotificationBLL(rights, uow, false);

            // With no dates set, the list is newest first and leaves out next, which is dated
            // tomorrow.
            var all = bll.GetData(new RegisterQueryParam(), out _).Cast<Notification>().Select(x => x.Text);
            // Start and end at the same noon are widened to the whole of yesterday, so am and pm
            // are returned and now is not.
            var day = bll.GetData(new RegisterQueryParam { StartDate = yesterday.AddHours(12), EndDate = yesterday.AddHours(12) }, out _).Cast<Notification>();

            Assert.Equal(new[] { "now", "pm", "am", "old" }, all);
            Assert.Equal(new[] { "pm", "am" }, day.Select(x => x.Text));
        }

        [Fact]
        public void NotificationForInspectorateSkipsDuplicates()
        {
            var home = AddInspectorate(3);
            var plain = SignIn(AddInspector(home, "A"));
            var admin = AddInspector(home, "B", true);
            // An inspector of another inspectorate must never be addressed.
            AddInspector(AddInspectorate(4), "C");
            var bll = new NotificationBLL(rights, uow, false);

            // Stores one notification each for plain and admin, the two inspectors of home. 2
            // becomes NotificationType_Id and "Docs" becomes Type.
            bll.AddNotificationForInspectorate(home.Id, "t", 2, "Docs", true, 1);
            // The identical second call adds no row, which is the duplicate skip under test.
            bll.AddNotificationForInspectorate(home.Id, "t", 2, "Docs", true, 1);
            // With isAdmin set, only the admin inspector is addressed, giving the third row.
            bll.AddNotificationForInspectorate(home.Id, "admins", 2, "Docs", isAdmin: true);

            var stored = Notes();
            Assert.Equal(new[] { plain.Id, admin.Id, admin.Id }, stored.Select(x => x.Inspector_Id.Value));
            Assert.All(stored, x => Assert.True(x.Type == "Docs" && x.NotificationType_Id == 2 && x.Inspectorate_Id == home.Id));
        }

        [Fact]
        public void CurrentDelegatesAreTheSignedInInspectors()
        {
            var home = AddInspectorate(3);
            var owner = AddInspector(home, "A");
            var b = AddInspector(home, "B");
            var c = AddInspector(home, "C");
            Delegate(owner, b, c);
            // This row is owned by b, so the owner's list below must not contain it.
            Delegate(b, owner);

            var mine = new DelegatedRightsService(SignIn(owner), rights, new UnitOfWork(false)).GetCurrentDelegates();

            Assert.Equal(new[] { b.Id, c.Id }, Assert.Single(mine).InspectorRecipient.Select(x => x.Id).Order());
        }

        [Fact]
        public void DelegatesOfAnOwnerArePagedByName()
        {
            var home = AddInspectorate(3);
            var owner = AddInspector(home, "A");
            // Two rows for one owner, with recipients Cid and Ann in the first and Bob in the
            // second. Paging works over the three recipients, not over the rows.
            Delegate(owner, AddInspector(home, "Cid"), AddInspector(home, "Ann"));
            Delegate(owner, AddInspector(home, "Bob"));
            var service = new DelegatedRightsService(SignIn(owner), rights, new UnitOfWork(false));

            // Sorted by name the recipients are Ann, Bob, Cid. Page 2 of size 2 holds only Cid,
            // while total still counts all 3.
            var page = service.GetDelegatesByInspectorOwner(owner.Id, 2, 2, null, null, out var total);
            // The search is case-insensitive, so "BO" matches Bob alone and the total becomes 1.
            var found = service.GetDelegatesByInspectorOwner(owner.Id, 1, 2, "", "BO", out var foundTotal);

            Assert.Equal(("Cid", 3), (Assert.Single(page).InspectorFullName, total.Total));
            Assert.Equal(("Bob", 1), (Assert.Single(found).InspectorFullName, foundTotal.Total));
        }

        [Fact]
        public void RecipientsAreReloadedSearchedAndSorted()
        {
            var home = AddInspectorate(3);
            // The given inspectors carry only an Id. The FullName values asserted below prove
            // GetRecipients reloads them from the database.
            var given = new[] { "Cid Moss", "Bob Ray", "Ann Moss" }.Select(x => new Inspector { Id = AddInspector(home, x).Id }).ToList();
            var service = new DelegatedRightsService(SignIn(AddInspector(home, "A")), rights, uow);

            // "moss" matches two names regardless of case, and the result is sorted by name, so
            // Ann comes before Cid.
            var found = service.GetRecipients(new DelegatedRecipientsQueryParam { InspectorRecipients = given, search = "moss" });
            // An empty query yields an empty list and a zero count.
            var none = service.GetRecipients(new DelegatedRecipientsQueryParam());

            Assert.Equal(new[] { "Ann Moss", "Cid Moss" }, found.Recepients.Select(x => x.FullName));
            Assert.True(found.Count == 2 && none.Recepients.Count == 0 && none.Count == 0);
        }

        [Fact]
        public void DelegationOutsideTheInspectorateIsRefused()
        {
            var home = AddInspectorate(3);
            var owner = AddInspector(home, "A");
            var colleague = AddInspector(home, "B");
            var stranger = AddInspector(AddInspectorate(4), "C");
            var service = new DelegatedRightsService(SignIn(owner), rights, uow);

            var valid = service.IsValidate(new DelegatedRights { InspectorOwner_Id = owner.Id, InspectorOwner = owner, InspectorRecipient = { colleague } }, null);
            // A missing owner and a recipient from another inspectorate are both reported in one
            // message, as the two Contains checks show.
            var noOwner = service.IsValidate(new DelegatedRights { InspectorRecipient = { colleague, stranger } }, null);
            // An owner from another inspectorate than the signed-in inspector is refused.
            var foreignOwner = service.IsValidate(new DelegatedRights { InspectorOwner_Id = stranger.Id, InspectorOwner = stranger }, null);

            Assert.True(valid.IsValidate, valid.Message);
            Assert.False(noOwner.IsValidate || foreignOwner.IsValidate);
            Assert.Contains("владельца прав", noOwner.Message);
            Assert.Contains("инспекторам из своей инспекции", noOwner.Message);
            Assert.Contains("из той же инспекции", foreignOwner.Message);
        }

        [Fact]
        public void ResponsibleInspectorsAreOfTheOwnInspectorateOrAllWithoutOne()
        {
            var home = AddInspectorate(3);
            var me = AddInspector(home, "A");
            var mate = AddInspector(home, "B");
            var boss = AddInspector(AddInspectorate(0), "C");
            // An inspector with no inspectorate, saved directly.
            var loner = new Inspector { FullName = "D", IsActive = true };
            uow.Context.Add(loner);
            uow.SaveChanges();

            // An inspector sees only the other inspectors of the same inspectorate, never himself.
            var mine = new TaskService(uow, SignIn(me), null).GetResponsibleInspectors().Select(x => x.Id);
            // boss sits in the inspectorate created with 0 and is offered every other inspector,
            // including the one without an inspectorate.
            var forMain = new TaskService(uow, SignIn(boss), null).GetResponsibleInspectors().Select(x => x.Id);
            // An inspector without an inspectorate is likewise offered all the others.
            var forLoner = new TaskService(uow, SignIn(loner), null).GetResponsibleInspectors().Select(x => x.Id);

            Assert.Equal(new[] { mate.Id }, mine);
            Assert.Equal(new[] { me.Id, mate.Id, loner.Id }, forMain.Order());
            Assert.Equal(new[] { me.Id, mate.Id, boss.Id }, forLoner.Order());
        }

        [Fact]
        public void TasksOfTheInspectorAndDelegatorsArePaged()
        {
            var home = AddInspectorate(3);
            var me = AddInspector(home, "A");
            var delegator = AddInspector(home, "B");
            Delegate(delegator, me);
            var day = DateTime.Today.AddDays(-50);
            for (int i = 0; i < 41; i++)
            {
                AddTask(me, "mine " + i, day.AddDays(i));
            }
            AddTask(delegator, "delegated", day.AddDays(10).AddHours(5));
            AddTask(AddInspector(home, "C"), "other", day.AddDays(10));
            var service = new TaskService(new UnitOfWork(false), SignIn(me), null);

            // Forty-one own tasks plus the delegator's task give a count of 42. The first page
            // holds 40, and the unrelated inspector's task is not counted.
            var page = service.GetTasks(new TaskQueryParam(), out int count);
            // The range covers mine 10 and mine 11, since the end day is included. The delegated
            // task lies in range but fails the case-insensitive search, and "Text desc" puts mine
            // 11 first.
            var found = service.GetTasks(new TaskQueryParam { StartDate = day.AddDays(10), EndDate = day.AddDays(11), search = "MINE", sort = "Text desc" }, out int foundCount);

            Assert.Equal((40, 42, 2), (page.Count, count, foundCount));
            Assert.Contains("delegated", page.Select(x => x.Text));
            Assert.Equal(new[] { "mine 11", "mine 10" }, found.Select(x => x.Text));
        }

        [Fact]
        public void TaskIsLoadedWithItsStatuses()
        {
            var me = SignIn(AddInspector(AddInspectorate(3), "A"));
            var task = AddTask(me, "t", DateTime.Today, 1, 2);
            var service = new TaskService(new UnitOfWork(false), me, new List<long>());

            var loaded = service.GetTask(task.Id).TaskGtnStatus;

            Assert.Equal(new long?[] { 1, 2 }, loaded.OrderBy(x => x.Date).Select(x => x.TaskStatusType_Id));
            // The last status is the later-dated one, type 2.
            Assert.Equal(2, service.GetLastStatus_Id(task.Id));
            // A missing id throws a plain Exception rather than returning null.
            Assert.Equal("Не найдена задача с id = 999", Assert.Throws<Exception>(() => service.GetTask(999)).Message);
        }

        [Fact]
        public void NewTaskGetsTheFirstStatusOnlyOnce()
        {
            // The status types are added but not saved here. The assertions below show
            // GetFirstStatus yields the one named "new" with type id 1.
            uow.Context.AddRange(new TaskStatusType { Name = "new" }, new TaskStatusType { Name = "work" });
            var me = SignIn(AddInspector(AddInspectorate(3), "A"));
            var service = new TaskService(uow, me, null);

            // InitTask sets the task's inspector to the signed-in inspector, as asserted below.
            var task = service.InitTask(new TaskGtn { Text = "t" });
            var first = new TaskGtnStatusService(uow, me).GetFirstStatus();
            uow.Context.Add(task);
            // The new task has no status yet, so the first status is added and true is returned.
            bool added = service.AddNewStatus(task, service.GetLastStatus_Id(task.Id));
            // Asking again for the status the task already has adds nothing and returns false, so
            // the single row below stays single.
            bool repeated = service.AddNewStatus(task, first.Id);
            uow.SaveChanges();

            Assert.True(added && !repeated);
            Assert.Equal(("new", me.Id), (first.Name, task.Inspector_Id.Value));
            var status = Assert.Single(Read(db => db.Set<TaskGtnStatus>().ToList()));
            Assert.Equal((task.Id, 1L, me.Id), (status.TaskGtn_Id.Value, status.TaskStatusType_Id.Value, status.Inspector_Id.Value));
        }
    }
}
