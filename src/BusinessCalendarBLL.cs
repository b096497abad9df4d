/*
 * Tells whether the current time of day falls within working hours, using two option strings for
 * the start and end of the day and a business-calendar day record. Regular days and shortened days
 * are both accepted, and a shortened day ends one hour earlier. IsWorkingHours ties this together
 * and returns a warning result when an option is missing or the time is outside hours. The class
 * also provides the usual list and CRUD DAOs and the list of calendar years.
 */
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Core.Data.Infrastructure.ParamQuery.NSI;
using IS.DaldeNia.DAL.NSI;
using IS.DaldeNia.Platform.BLL;
using IS.DaldeNia.Platform.BLL.Common;
using IS.DaldeNia.Platform.BLL.CreateItemStrategy;
using IS.DaldeNia.Platform.BLL.Infrastructure.Enum;
using IS.DaldeNia.Platform.BLL.Interface;
using IS.DaldeNia.Platform.BLL.Validate;
using IS.DaldeNia.Platform.Core.Data;
using IS.DaldeNia.Platform.DAL.Common;
using System;
using System.Collections.Generic;
using System.Linq;
namespace IS.DaldeNia.BLL.NSI
{
    public class BusinessCalendarBLL : AbstractCRUDBLL<BusinessCalendar, BusinessCalendarQueryParam>
    {
        public class ResultYearBusinessCalendar
        {
            public int Year { get; set; }
        }
        /// <summary>
        /// Day type identifiers matched against BusinessCalendar.DayTypeId; only these two types
        /// can count as working time.
        /// </summary>
        private const int RegularWorkdayTypeId = 1;
        private const int ShortenedWorkdayTypeId = 3;
        IBusinessCalendarWebDAO businessCalendarWebDAO;
        public BusinessCalendarBLL(List<UserRights> userRights, UnitOfWorkBase uow)
            : base(userRights, uow, new OnlyMainInspectorateValidateRightItem())
        {
            // GetBusinessCalendar uses this instance built from the unit of work, while list, CRUD
            // and year queries get their DAOs from the DAO factory.
            businessCalendarWebDAO = new BusinessCalendarWebDAO(uow);
        }
        public DateTime? GetWorkingHoursFrom(IGetOption getOption)
        {
            try
            {
                DateTime on;
                string s = getOption.
                    GetOptionString(366);
                // An empty or unparsable option gives null rather than an error; only exceptions
                // thrown while reading the option are wrapped with this message.
                if (!string.IsNullOrWhiteSpace(s) &&
                     DateTime.TryParse(s, out on))
                    return on;
                return null;
            }
            catch (Exception e) { throw new Exception("Ошибка при проверки опций \"Рабочие часы от\" из базы.", e); }
        }
        public DateTime? GetWorkingHoursTo(IGetOption getOption)
        {
            try
            {
                DateTime on;
                string s = getOption.GetOptionString(367);
                if (!string.IsNullOrWhiteSpace(s) && DateTime.TryParse(s, out on))
                    return on;
                return null;
            }
            catch (Exception e) { throw new Exception("Ошибка при проверки опций \"Рабочие часы до\" из базы.", e); }
        }
        public bool IsEntryIntoBusinessHoursWorkingDay(BusinessCalendar day, DateTime workingHoursFrom, DateTime workingHoursTo, int dayType)
        {
            // Only the time of day is compared, so the date parts of the option values and of the
            // day record play no part.
            TimeSpan now = DateTime.Now.TimeOfDay;
            // Example: with hours from 09:00 to 18:00, a shortened day ends at 17:00, so 17:30 is
            // outside hours on a shortened day but inside on a regular one.
            if (dayType == ShortenedWorkdayTypeId)
                workingHoursTo = workingHoursTo.AddHours(-1);
            // The bounds are strict, so exactly 09:00 or exactly the end time gives false; a null
            // day always gives false.
            if (now > workingHoursFrom.TimeOfDay && day != null && day.DayTypeId == dayType && now < workingHoursTo.TimeOfDay)
                return true;
            return false;
        }
        public bool IsEntryIntoBusinessHours(BusinessCalendar day, DateTime workingHoursFrom, DateTime workingHoursTo)
        {
            return IsEntryIntoBusinessHoursWorkingDay(day, workingHoursFrom, workingHoursTo, RegularWorkdayTypeId)
                || IsEntryIntoBusinessHoursWorkingDay(day, workingHoursFrom, workingHoursTo, ShortenedWorkdayTypeId);
        }
        public BusinessCalendar GetBusinessCalendar(DateTime date)
        {
            return businessCalendarWebDAO.GetDay(date);
        }
        /// <summary>
        /// Missing options are reported as warnings. The hours are compared only if the result is
        /// still valid after those checks, so .Value is read only when the option checks did not
        /// invalidate the result.
        /// </summary>
        public ValidateResult IsWorkingHours(BusinessCalendar day, DateTime? workingHoursFrom, DateTime? workingHoursTo)
        {
            try
            {
                ValidateResult vr = new ValidateResult() { IsValidate = true };
                if (!workingHoursFrom.HasValue)
                    vr.AddError("Заполните опцию \"Рабочие часы от\"", MessageType.Warning);
                if (!workingHoursTo.HasValue)
                    vr.AddError("Заполните опцию \"Рабочие часы до\"", MessageType.Warning);
                if (vr.IsValidate)
                {
                    vr.IsValidate = IsEntryIntoBusinessHours(day, workingHoursFrom.Value, workingHoursTo.Value);
                    if (!vr.IsValidate)
                        vr.MessageType = MessageType.Warning;
                }
                return vr;
            }
            catch (Exception e) { throw new Exception("Ошибка при проверки Рабочих часов.", e); }
        }
        protected override SortingValue DefaultSortGetAll()
        {
            // Lists are newest date first unless the caller sorts otherwise.
            return new SortingValue("Date", OrderType.Desc);
        }
        protected override IAbstractGetAllDAO GetAllDAO()
        {
            return GetDAOFactory().GetDAO<BusinessCalendarWebDAO, IAbstractGetAllDAO>();
        }
        public override IAbstractDAO<BusinessCalendar> GetCRUDDAO()
        {
            return GetDAOFactory().GetDAO<BusinessCalendarWebDAO, IAbstractDAO<BusinessCalendar>>();
        }

        public List<ResultYearBusinessCalendar> GetYears()
        {
            // Each year returned by the DAO is wrapped in a ResultYearBusinessCalendar, in the
            // order the DAO gives.
            return GetDAOFactory().GetDAO<BusinessCalendarWebDAO, IBusinessCalendarWebDAO>()
                .GetYears().Select(p => new ResultYearBusinessCalendar { Year = p }).ToList();
        }
    }
}
