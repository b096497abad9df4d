/*
 * Queries over inspectors, inspectorates and delegated rights, each DAO reading through
 * AbstractDAO's Set on one unit of work. Most methods run one LINQ query and finish it with
 * ToList, so callers get a loaded list rather than a deferred query. GetDelegatesByInspectorOwner
 * instead loads the owner's recipient rows into memory, then searches, counts, sorts and pages
 * them with QueryBuilder. The active lists drop inactive inspectors and those whose IsUserDeleted
 * is true; a null IsUserDeleted counts as not deleted.
 */
using System.Collections.Generic;
using System.Linq;
using IS.DaldeNia.Platform.BLL.Infrastructure.Enum;
using IS.DaldeNia.Platform.Core.Data;
using Microsoft.EntityFrameworkCore;

namespace IS.DaldeNia.Platform.DAL.Common
{
    public interface IInspectorDAO
    {
        Inspectorate GetInspectorateByInspectorId(long inspectorId);

        IEnumerable<Inspector> GetByInspectorateId(long inspectorateId);
    }

    public class InspectorDAO : AbstractDAO<Inspector>, IInspectorDAO
    {
        public InspectorDAO(UnitOfWorkBase uow)
            : base(uow)
        {
        }

        public IEnumerable<Inspector> GetByInspectorateCode(int code)
        {
            // The code is matched through the Inspectorate navigation. Writing `!= true` keeps
            // inspectors whose IsUserDeleted is null as well as false.
            return Set.Where(x => x.Inspectorate.Code == code && x.IsActive && x.IsUserDeleted != true).ToList();
        }

        public IEnumerable<Inspector> GetAllActive()
        {
            return Set.Where(x => x.IsActive && x.IsUserDeleted != true).ToList();
        }

        public IEnumerable<Inspector> GetByIds(long[] ids)
        {
            // Becomes an IN test. Ids with no row are simply missing from the result, and an empty
            // array gives an empty list.
            return Set.Where(x => ids.Contains(x.Id)).ToList();
        }

        public IEnumerable<Inspector> GetByInspectorateId(long inspectorateId)
        {
            // Unlike the lookup by code, this keeps inactive and user-deleted inspectors.
            return Set.Where(x => x.Inspectorate_Id == inspectorateId).ToList();
        }

        public Inspectorate GetInspectorateByInspectorId(long inspectorId)
        {
            // Gives null when no inspector has the id, and also when the inspector has no
            // inspectorate.
            return Set.Where(x => x.Id == inspectorId).Select(x => x.Inspectorate).SingleOrDefault();
        }
    }

    public class InspectorateDAO : AbstractDAO<Inspectorate>
    {
        public InspectorateDAO(UnitOfWorkBase uow)
            : base(uow)
        {
        }

        public List<Inspectorate> GetAll()
        {
            // Sorted by Code; Program.cs finds the main inspectorate in this list by Code 0.
            return Set.OrderBy(x => x.Code).ToList();
        }

        /// <summary>
        /// Every inspectorate but the main one (code 0).
        /// </summary>
        public List<Inspectorate> GetAllWithoutZeroInspectorate()
        {
            return Set.Where(x => x.Code != 0).OrderBy(x => x.Code).ToList();
        }
    }

    /// <summary>
    /// Inspectors as short list rows.
    /// </summary>
    public class InspectorViewWebDAO : AbstractDAO<Inspector>
    {
        public InspectorViewWebDAO(UnitOfWorkBase uow)
            : base(uow)
        {
        }

        public List<InspectorView> GetByListIds(List<long> ids)
        {
            // An inspector with no inspectorate gets Inspectorate_Id 0 in its row.
            return Set.Where(x => ids.Contains(x.Id))
                .Select(x => new InspectorView { Id = x.Id, FullName = x.FullName, Inspectorate_Id = x.Inspectorate_Id ?? 0 })
                .ToList();
        }
    }

    public class DelegatedRightsDAO : AbstractDAO<DelegatedRights>
    {
        public DelegatedRightsDAO(UnitOfWorkBase uow)
            : base(uow)
        {
        }

        /// <summary>
        /// The delegations that the inspector made, with their recipients.
        /// </summary>
        public List<DelegatedRights> GetForDelegatingInspector(long inspectorId)
        {
            // Include loads the recipients with each delegation in the same query.
            return Set.Include(x => x.InspectorRecipient).Where(x => x.InspectorOwner_Id == inspectorId).ToList();
        }

        /// <summary>
        /// One page of the recipients of the owner's delegations, searched and sorted by a
        /// DelegatedRightsView property.
        /// </summary>
        public List<DelegatedRightsView> GetDelegatesByInspectorOwner(long inspector_Id, int page, int limit, string sort, string search, out ITotalCounter totalCounter)
        {
            // SelectMany gives one row per recipient: a delegation to A and B makes two rows
            // sharing d.Id. ToList runs the join in the database, and AsQueryable wraps the list,
            // so the search, count, sort and paging below run in memory.
            var rows = Set.Where(x => x.InspectorOwner_Id == inspector_Id)
                .SelectMany(x => x.InspectorRecipient, (d, r) => new DelegatedRightsView
                {
                    Id = d.Id,
                    InspectorOwner_Id = inspector_Id,
                    Inspector_Id = r.Id,
                    InspectorFullName = r.FullName
                }).ToList().AsQueryable();
            // Searches every string property of the view, such as InspectorFullName.
            rows = QueryBuilder.Search(rows, search, typeof(DelegatedRightsView).GetProperties());
            // Counted after the search but before paging, so the total covers the matches on all
            // pages.
            totalCounter = new TotalCounter(rows.Count());
            var sorting = SortingValue.Parse(sort);
            // A field name that the view lacks makes GetProperty return null, and OrderBy then
            // leaves the rows in their order.
            rows = QueryBuilder.OrderBy(rows, typeof(DelegatedRightsView).GetProperty(sorting.FieldName), sorting.Order == OrderType.Desc);
            // With no limit, or a limit of 0, every row is returned; page 2 with limit 10 skips 10
            // rows.
            return QueryBuilder.Page(rows, new Core.Data.Infrastructure.ParamQuery.BaseQueryParam { page = page, limit = limit }).ToList();
        }

        public DelegatedRights GetByIdWithRecipients(long id)
        {
            return Set.Include(x => x.InspectorRecipient).SingleOrDefault(x => x.Id == id);
        }

        /// <summary>
        /// The owners of the delegations that the inspector receives.
        /// </summary>
        public List<long> GetDelegatedInspectorIdsForInspector(long inspectorId)
        {
            // Rows without an owner are filtered out before Value is read. Distinct makes an owner
            // with two delegations to this inspector appear once.
            return Set.Where(x => x.InspectorOwner_Id != null && x.InspectorRecipient.Any(r => r.Id == inspectorId))
                .Select(x => x.InspectorOwner_Id.Value).Distinct().ToList();
        }
    }
}
