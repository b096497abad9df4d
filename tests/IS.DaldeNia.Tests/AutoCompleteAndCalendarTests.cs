/*
 * Tests autocomplete values and the business calendar on a database through the helpers of
 * DatabaseTest. The autocomplete tests check the UseAutoCompleteInspector user option: when it is
 * on, an inspector's added values are bound to that inspector and shown to them alone; when it is
 * off, values are stored unbound and the lists are shared. The calendar tests check that only
 * code-0 inspectorates may change days, check the list order and year lookup, and check working
 * hours read from region options 366 and 367 and tested against day types.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IS.DaldeNia.BLL.NSI;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Core.Data.Infrastructure.ParamQuery.NSI;
using IS.DaldeNia.DAL.Common;
using IS.DaldeNia.Platform.BLL;
using IS.DaldeNia.Platform.BLL.Param;
using IS.DaldeNia.Platform.BLL.Validate;
using IS.DaldeNia.Platform.Core.Data;
using IS.DaldeNia.Platform.Core.Data.Enum;
using Xunit;

namespace IS.DaldeNia.Tests
{
    public class AutoCompleteAndCalendarTests : DatabaseTest
    {
        private const string InspectorOption = "UseAutoCompleteInspector";

        /// <summary>
        /// Adds the entity through the context, bypassing the BLLs' checks, though SaveChanges
        /// still checks data annotations; this lets a test lay down rows directly.
        /// </summary>
        private T Put<T>(T entity)
        {
            uow.Context.Add(entity);
            uow.SaveChanges();
            return entity;
        }

        /// <summary>
        /// Each call creates a new inspectorate with the given code. With useOwnValues the
        /// inspector also gets the option with value "1".
        /// </summary>
        private Inspector Inspector(int code, string name, bool useOwnValues)
        {
            var inspector = AddInspector(AddInspectorate(code), name);
            if (useOwnValues)
            {
                Put(new UserOption { Inspector_Id = inspector.Id, Code = InspectorOption, ValueData = "1" });
            }
            return inspector;
        }

        /// <summary>
        /// Returns value texts in the order the BLL gives them, which the tests compare exactly.
        /// </summary>
        private List<string> List(AutoCompleteType type, long? inspectorId = null)
        {
            return new AutoCompleteBLL(rights, uow).GetData(new AutoCompleteQueryParam { Type_Id = type.Id, Inspector_Id = inspectorId }, out _)
                .Cast<AutoComplete>().Select(x => x.ValueData).ToList();
        }

        private ResultSave Save(BusinessCalendar day, ExecuteType executeType)
        {
            return new BusinessCalendarBLL(rights, uow).SaveWithPrepareItem(day, executeType, new QueryParamDeserialize(""), new BaseParamValidate());
        }

        [Fact]
        public void TheAddStrategyBindsValuesToTheInspectorOnlyWithTheOptionOn()
        {
            var own = SignIn(Inspector(11, "Свой", true));
            var other = Inspector(12, "Чужой", true);
            var color = Put(new AutoCompleteType { Code = "Color", Title = "Цвет" });
            Put(new AutoComplete { Inspector_Id = other.Id, AutoCompleteType_Id = color.Id, ValueData = "Blue" });
            Put(new AutoComplete { AutoCompleteType_Id = color.Id, ValueData = "Green" });
            var bll = new AutoCompleteBLL(rights, uow);

            // The signed-in inspector has the option on, so the value without Inspector_Id is
            // refused, while the same value with it set is saved and gets its type loaded.
            var unbound = bll.SaveWithPrepareItem(new AutoComplete { AutoCompleteType_Id = color.Id, ValueData = "Red" }, ExecuteType.Add, new QueryParamDeserialize(""), new BaseParamValidate());
            var bound = bll.SaveWithPrepareItem(new AutoComplete { Inspector_Id = own.Id, AutoCompleteType_Id = color.Id, ValueData = "Red" }, ExecuteType.Add, new QueryParamDeserialize(""), new BaseParamValidate());

            Assert.False(unbound.IsSaved);
            Assert.Contains("Не заполнена инспекция!", unbound.Message);
            Assert.True(bound.IsSaved, bound.Message);
            Assert.Equal("Цвет", ((AutoComplete)bound.Item).AutoCompleteType.Title);
            // Only the bound "Red" is listed: the unbound "Green" and the other inspector's "Blue"
            // stay hidden.
            Assert.Equal(new[] { "Red" }, List(color));
            // Signed in without the option, the given Inspector_Id is dropped and the value is
            // stored unbound.
            SignIn(Inspector(13, "Без опции", false));
            var shared = bll.SaveWithPrepareItem(new AutoComplete { Inspector_Id = own.Id, AutoCompleteType_Id = color.Id, ValueData = "White" }, ExecuteType.Add, new QueryParamDeserialize(""), new BaseParamValidate());
            Assert.True(shared.IsSaved, shared.Message);
            Assert.Null(Read(db => db.Set<AutoComplete>().Single(x => x.ValueData == "White").Inspector_Id));
        }

        [Fact]
        public void WithTheOptionOffTheListIsShared()
        {
            var own = SignIn(Inspector(11, "Свой", false));
            var other = Inspector(12, "Чужой", true);
            var color = Put(new AutoCompleteType { Code = "Color", Title = "Цвет" });
            Put(new AutoComplete { Inspector_Id = own.Id, AutoCompleteType_Id = color.Id, ValueData = "Red" });
            Put(new AutoComplete { Inspector_Id = other.Id, AutoCompleteType_Id = color.Id, ValueData = "Blue" });
            Put(new AutoComplete { AutoCompleteType_Id = color.Id, ValueData = "Green" });

            // With the option off, the list holds every value of the type, whoever owns it, in
            // alphabetical order even though the values were inserted as Red, Blue, Green.
            Assert.Equal(new[] { "Blue", "Green", "Red" }, List(color, own.Id));
        }

        [Fact]
        public void AddValueStoresPairsByTypeCodeUntilAnUnknownCode()
        {
            SignIn(Inspector(11, "Свой", false));
            var color = Put(new AutoCompleteType { Code = "Color", Title = "Цвет" });
            var model = Put(new AutoCompleteType { Code = "Model", Title = "Модель" });
            // Traced in order: "#Color" stores Red under Color, and "Model" without # stores
            // Т-150. The blank key and the blank value are skipped. "#Size" has no type, so the
            // call throws there.
            var pairs = new Dictionary<string, string> { { "#Color", "Red" }, { "Model", "Т-150" }, { " ", "x" }, { "Color", " " }, { "#Size", "XL" } };

            var error = Assert.Throws<Exception>(() => new AutoCompleteBLL(rights, uow).AddValue(pairs));

            Assert.Equal("No autocomplete found with code Size", error.Message);
            // The pairs handled before the failing one are still found, so the exception undoes
            // none of them.
            var stored = Read(db => db.Set<AutoComplete>().OrderBy(x => x.ValueData).ToList());
            Assert.Equal(new[] { "Red", "Т-150" }, stored.Select(x => x.ValueData));
            Assert.Equal(new long?[] { color.Id, model.Id }, stored.Select(x => x.AutoCompleteType_Id));
            // The option is off, so the stored values belong to no inspector.
            Assert.All(stored, x => Assert.Null(x.Inspector_Id));
        }

        [Fact]
        public void ValueDataComesAsOneListPerTypeInTheGivenOrder()
        {
            SignIn(Inspector(11, "Свой", false));
            var color = Put(new AutoCompleteType { Code = "Color", Title = "Цвет" });
            var model = Put(new AutoCompleteType { Code = "Model", Title = "Модель" });
            Put(new AutoComplete { AutoCompleteType_Id = color.Id, ValueData = "Red" });
            Put(new AutoComplete { AutoCompleteType_Id = model.Id, ValueData = "Т-150" });
            Put(new AutoComplete { AutoCompleteType_Id = color.Id, ValueData = "Blue" });
            var bll = new AutoCompleteBLL(rights, uow);

            // There is one list per type, in the order the types were given (model first), and
            // each list is sorted by text, since Red was inserted before Blue.
            var lists = bll.GetAutoCompleteValueData(new List<AutoCompleteType> { model, color });

            Assert.Equal(new[] { new List<string> { "Т-150" }, new List<string> { "Blue", "Red" } }, lists);
            Assert.Empty(bll.GetAutoCompleteValueData(new List<AutoCompleteType>()));
        }

        [Fact]
        public void WithTheOptionOnAnAddedValueShowsForThatInspectorOnly()
        {
            var own = SignIn(Inspector(11, "Свой", true));
            var other = Inspector(12, "Чужой", true);
            var color = Put(new AutoCompleteType { Code = "Color", Title = "Цвет" });

            // With the option on, AddValue binds the value to the signed-in inspector.
            new AutoCompleteBLL(rights, uow).AddValue(new Dictionary<string, string> { { "#Color", "Red" } });

            Assert.Equal(new[] { new List<string> { "Red" } }, new AutoCompleteBLL(rights, uow).GetAutoCompleteValueData(new List<AutoCompleteType> { color }));
            Assert.Equal(own.Id, Read(db => db.Set<AutoComplete>().Single().Inspector_Id));
            // The other inspector also has the option on but sees none of the first inspector's
            // values.
            SignIn(other);
            Assert.Empty(List(color));
        }

        [Fact]
        public void CalendarDaysAreChangedOnlyByTheMainInspectorate()
        {
            // Code 0 is the main inspectorate; 12 is an ordinary one.
            var main = AddInspector(AddInspectorate(0), "Главный");
            var district = AddInspector(AddInspectorate(12), "Районный");
            SignIn(main);
            var added = Save(new BusinessCalendar { Date = new DateTime(2024, 1, 9), DayTypeId = 1 }, ExecuteType.Add);
            var id = ((BusinessCalendar)added.Item).Id;
            var edited = Save(new BusinessCalendar { Id = id, Date = new DateTime(2024, 1, 9), DayTypeId = 3 }, ExecuteType.Update);

            SignIn(district);
            // The update and the delete are both refused for the non-main inspector, and the
            // delete reports the message of OnlyMainInspectorateValidateRightItem.
            var refusedEdit = Save(new BusinessCalendar { Id = id, Date = new DateTime(2024, 1, 9), DayTypeId = 2 }, ExecuteType.Update);
            var refusedDelete = new BusinessCalendarBLL(rights, uow).DeleteItem(id, new BaseParamValidate(), new QueryParamDeserialize(""));

            Assert.True(added.IsSaved, added.Message);
            Assert.True(edited.IsSaved, edited.Message);
            Assert.False(refusedEdit.IsSaved);
            Assert.False(refusedDelete.IsSaved);
            Assert.Equal(new OnlyMainInspectorateValidateRightItem().GetErrorMessage(), refusedDelete.Message);
            // The day keeps type 3 from the main inspectorate's edit.
            Assert.Equal(3, Read(db => db.Set<BusinessCalendar>().Single().DayTypeId));
            SignIn(main);
            Assert.True(new BusinessCalendarBLL(rights, uow).DeleteItem(id, new BaseParamValidate(), new QueryParamDeserialize("")).IsSaved);
            Assert.Equal(0, Read(db => db.Set<BusinessCalendar>().Count()));
        }

        [Fact]
        public void CalendarListsNewestFirstAndFindsDaysAndYears()
        {
            Put(new BusinessCalendar { Date = new DateTime(2024, 1, 9), DayTypeId = 1 });
            Put(new BusinessCalendar { Date = new DateTime(2023, 12, 30), DayTypeId = 2 });
            Put(new BusinessCalendar { Date = new DateTime(2024, 5, 1), DayTypeId = 2 });
            var bll = new BusinessCalendarBLL(rights, uow);

            // Default parameters list the newest date first.
            var dates = bll.GetData(new BusinessCalendarQueryParam(), out _).Cast<BusinessCalendar>().Select(x => x.Date.ToString("yyyy-MM-dd"));

            Assert.Equal(new[] { "2024-05-01", "2024-01-09", "2023-12-30" }, dates);
            // A time of day in the argument still finds the day stored for that date.
            Assert.Equal(1, bll.GetBusinessCalendar(new DateTime(2024, 1, 9, 15, 30, 0)).DayTypeId);
            // Years appear once each, in ascending order.
            Assert.Equal(new[] { 2023, 2024 }, bll.GetYears().Select(x => x.Year));
        }

        [Fact]
        public void WorkingHoursAreReadFromRegionOptions()
        {
            var bll = new BusinessCalendarBLL(rights, uow);
            // Option 366 holds the start of working hours and 367 the end, as the asserts below
            // show.
            var from = Put(new RegionOptionValue { Id = 366, ValueData = "09:00" });
            var to = Put(new RegionOptionValue { Id = 367, ValueData = "18:30" });
            var options = new RegionOptionBLL(rights, uow);

            Assert.Equal(new TimeSpan(9, 0, 0), bll.GetWorkingHoursFrom(options).Value.TimeOfDay);
            Assert.Equal(new TimeSpan(18, 30, 0), bll.GetWorkingHoursTo(options).Value.TimeOfDay);
            // A blank value and unparsable text both give null rather than an error.
            from.ValueData = " ";
            to.ValueData = "до вечера";
            uow.SaveChanges();
            Assert.Null(bll.GetWorkingHoursFrom(options));
            Assert.Null(bll.GetWorkingHoursTo(options));

            // On a disposed unit of work the read fails, and the BLL wraps the
            // ObjectDisposedException in an Exception with its own message.
            var closed = new UnitOfWork(true);
            closed.Dispose();
            var error = Assert.Throws<Exception>(() => bll.GetWorkingHoursTo(new RegionOptionBLL(rights, closed)));
            Assert.Equal("Ошибка при проверки опций \"Рабочие часы до\" из базы.", error.Message);
            Assert.IsType<ObjectDisposedException>(error.InnerException);
        }

        [Fact]
        public void WorkingHoursHoldOnAWorkingDayStrictlyBetweenTheHours()
        {
            // Hours from 00:00 to 23:59:59.999 cover nearly the whole of a type-1 day, so the
            // current time falls inside them.
            Put(new BusinessCalendar { Date = DateTime.Today, DayTypeId = 1 });
            Put(new RegionOptionValue { Id = 366, ValueData = "00:00" });
            Put(new RegionOptionValue { Id = 367, ValueData = "23:59:59.999" });
            var options = new RegionOptionBLL(rights, uow);
            var bll = new BusinessCalendarBLL(rights, uow);
            var today = bll.GetBusinessCalendar(DateTime.Now);

            var working = bll.IsWorkingHours(today, bll.GetWorkingHoursFrom(options), bll.GetWorkingHoursTo(options));
            // Type 2 is refused even with a window covering the whole day, and the refusal is a
            // warning, not an error.
            var holiday = bll.IsWorkingHours(new BusinessCalendar { Date = DateTime.Today, DayTypeId = 2 }, DateTime.Today, DateTime.Today.AddDays(1).AddTicks(-1));
            // Equal from and to leave no open time, so this is refused as well.
            var closedHours = bll.IsWorkingHours(today, DateTime.Today, DateTime.Today);

            Assert.True(working.IsValidate, working.Message);
            Assert.False(holiday.IsValidate);
            Assert.Equal(MessageType.Warning, holiday.MessageType);
            Assert.False(closedHours.IsValidate);
            Assert.Equal(MessageType.Warning, closedHours.MessageType);
        }

        [Fact]
        public void AShortenedDayEndsAnHourEarly()
        {
            // The hour before the end has to fall within one day; near midnight it cannot be set up.
            var now = DateTime.Now;
            // The window is midnight to now + 30 minutes. At 10:00, for example, it ends at 10:30,
            // and an hour earlier is 09:30, which is before now. Both times must stay inside the
            // same day, hence the margins at both ends.
            if (now.TimeOfDay < TimeSpan.FromMinutes(35) || now.TimeOfDay > new TimeSpan(23, 25, 0))
            {
                return;
            }
            var bll = new BusinessCalendarBLL(rights, uow);
            var to = now.AddMinutes(30);

            var regular = bll.IsWorkingHours(new BusinessCalendar { Date = now.Date, DayTypeId = 1 }, now.Date, to);
            var shortened = bll.IsWorkingHours(new BusinessCalendar { Date = now.Date, DayTypeId = 3 }, now.Date, to);

            Assert.True(regular.IsValidate, regular.Message);
            Assert.False(shortened.IsValidate);
            Assert.Equal(MessageType.Warning, shortened.MessageType);
        }

        [Fact]
        public void MissingWorkingHourOptionsGiveWarningsAndNoTimeCheck()
        {
            var bll = new BusinessCalendarBLL(rights, uow);
            var options = new RegionOptionBLL(rights, uow);

            // With no day and neither option, the result holds one warning line per missing
            // option, "from" before "to", joined by a newline.
            var result = bll.IsWorkingHours(null, bll.GetWorkingHoursFrom(options), bll.GetWorkingHoursTo(options));

            Assert.False(result.IsValidate);
            Assert.Equal(MessageType.Warning, result.MessageType);
            Assert.Equal("Заполните опцию \"Рабочие часы от\"" + Environment.NewLine + "Заполните опцию \"Рабочие часы до\"", result.Message);
        }
    }
}
