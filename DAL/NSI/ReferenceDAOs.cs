/*
 * DAOs for the registry's reference data. Most only bind an entity to AbstractDAO on the caller's
 * unit of work. A few narrow or reshape queries: a period field for bailiff requests, the highest
 * accident number, calendar days and years, identity document types by code, and factories
 * restricted by inspectorate through an override of Filter. Every method queries the unit of
 * work's Set of its entity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Core.Data.Infrastructure.ParamQuery.NSI;
using IS.DaldeNia.Platform.Core.Data.Infrastructure.ParamQuery;
using IS.DaldeNia.Platform.DAL.Common;

namespace IS.DaldeNia.DAL.NSI
{
    public class AbbreviationDAO : AbstractDAO<Abbreviation>
    {
        public AbbreviationDAO(UnitOfWorkBase uow) : base(uow) { }
    }

    public class CityDistrictDAO : AbstractDAO<CityDistrict>
    {
        public CityDistrictDAO(UnitOfWorkBase uow) : base(uow) { }
    }

    public class RuralSettlementDAO : AbstractDAO<RuralSettlement>
    {
        public RuralSettlementDAO(UnitOfWorkBase uow) : base(uow) { }
    }

    public class QRCodeDAO : AbstractDAO<QRCode>
    {
        public QRCodeDAO(UnitOfWorkBase uow) : base(uow) { }
    }

    /// <summary>
    /// QR codes as listed, by inspectorate.
    /// </summary>
    public class QRCodeViewDAO : AbstractDAO<QRCode>
    {
        /// <summary>
        /// Works on the same QRCode set as QRCodeDAO and overrides nothing, so any difference in
        /// its listing can only come from how AbstractDAO handles the query parameters.
        /// </summary>
        public QRCodeViewDAO(UnitOfWorkBase uow) : base(uow) { }
    }

    public class ImportDataDAO : AbstractDAO<ImportData>
    {
        public ImportDataDAO(UnitOfWorkBase uow) : base(uow) { }
    }

    public class FSSPResolutionSPIDAO : AbstractDAO<FSSPResolutionSPI>
    {
        public FSSPResolutionSPIDAO(UnitOfWorkBase uow) : base(uow) { }
    }

    public class FSSPRequestServiceDAO : AbstractDAO<FSSPRequestService>
    {
        public FSSPRequestServiceDAO(UnitOfWorkBase uow) : base(uow) { }
    }

    /// <summary>
    /// Requests to the bailiff service as listed; a period bounds OperationDate.
    /// </summary>
    public class FSSPRequestServiceViewWebDAO : AbstractDAO<FSSPRequestService>
    {
        public FSSPRequestServiceViewWebDAO(UnitOfWorkBase uow) : base(uow) { }

        /// <summary>
        /// Given as text, so it must stay equal to the property name on FSSPRequestService; the
        /// compiler will not catch a rename.
        /// </summary>
        protected override string DateField
        {
            get { return "OperationDate"; }
        }
    }

    /// <summary>
    /// Requests to the bailiff service as listed, by inspectorate.
    /// </summary>
    public class FSSPRequestViewNewDAO : AbstractDAO<FSSPRequest>
    {
        public FSSPRequestViewNewDAO(UnitOfWorkBase uow) : base(uow) { }
    }

    public interface IAccidentDAO
    {
        /// <summary>
        /// The highest accident number; 0 when there is none.
        /// </summary>
        int GetMaxNumber();
    }

    public class AccidentDAO : AbstractDAO<Accident>, IAccidentDAO
    {
        public AccidentDAO(UnitOfWorkBase uow) : base(uow) { }

        public int GetMaxNumber()
        {
            // The cast to int? makes Max return null on an empty table instead of throwing, and
            // the ?? turns that null into 0. With numbers 3 and 7 the result is 7.
            return Set.Max(x => (int?)x.Number) ?? 0;
        }
    }

    public interface IBusinessCalendarWebDAO
    {
        /// <summary>
        /// The calendar day of the date, or null.
        /// </summary>
        BusinessCalendar GetDay(DateTime date);

        IEnumerable<int> GetYears();
    }

    public class BusinessCalendarWebDAO : AbstractDAO<BusinessCalendar>, IBusinessCalendarWebDAO
    {
        public BusinessCalendarWebDAO(UnitOfWorkBase uow) : base(uow) { }

        public BusinessCalendar GetDay(DateTime date)
        {
            // A half-open range from midnight to the next midnight matches a stored day whatever
            // the time of the argument. For example, a date at 15:30 still finds that day's row.
            var next = date.Date.AddDays(1);
            return Set.FirstOrDefault(x => x.Date >= date.Date && x.Date < next);
        }

        /// <summary>
        /// The years that have days, in order.
        /// </summary>
        public IEnumerable<int> GetYears()
        {
            // Distinct and the ordering run in the query, and ToList materialises the result
            // before it leaves the unit of work.
            return Set.Select(x => x.Date.Year).Distinct().OrderBy(x => x).ToList();
        }
    }

    public interface IIdentityDocumentTypeDAO
    {
        string GetIdentityDocumentTypeNameByCode(int code);

        IdentityDocumentType GetByCode(int code);

        List<IdentityDocumentType> GetAll();
    }

    public class IdentityDocumentTypeDAO : AbstractDAO<IdentityDocumentType>, IIdentityDocumentTypeDAO
    {
        public IdentityDocumentTypeDAO(UnitOfWorkBase uow) : base(uow) { }

        public string GetIdentityDocumentTypeNameByCode(int code)
        {
            // The null-conditional makes an unknown code give a null name rather than throw.
            return GetByCode(code)?.Name;
        }

        public IdentityDocumentType GetByCode(int code)
        {
            return Set.FirstOrDefault(x => x.Code == code);
        }

        /// <summary>
        /// Every type, by code.
        /// </summary>
        public List<IdentityDocumentType> GetAll()
        {
            return Set.OrderBy(x => x.Code).ToList();
        }
    }

    /// <summary>
    /// Factories: the main inspectorate, and everyone while the mark reference is centralised,
    /// list them all; any other inspectorate lists its own.
    /// </summary>
    public class OriginFactoryDAO : AbstractDAO<OriginFactory>
    {
        public OriginFactoryDAO(UnitOfWorkBase uow) : base(uow) { }

        protected override IQueryable<OriginFactory> Filter(IQueryable<OriginFactory> query, BaseQueryParam param)
        {
            var factoryParam = param as OriginFactoryQueryParam;
            // The restriction applies only when every condition holds. A null parameter, a
            // parameter of another type, or a missing inspectorate id leaves the query unfiltered,
            // and unlike AutoCompleteDAO the base Filter is not called.
            if (factoryParam != null && !factoryParam.IsMain && !factoryParam.IsCentralizedMarkReference && factoryParam.inspectorate_Id.HasValue)
            {
                query = query.Where(x => x.Inspectorate_Id == factoryParam.inspectorate_Id);
            }

            return query;
        }
    }
}
