using System;
using System.Collections.Generic;
using System.Linq;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Platform.BLL.Infrastructure.Enum;
using IS.DaldeNia.Platform.Core.Data.Infrastructure.ParamQuery;
using IS.DaldeNia.Platform.DAL.Common;

namespace IS.DaldeNia.DAL.NSI
{
    /// <summary>
    /// Tasks with their statuses.
    /// </summary>
    public class TaskWebDAO : AbstractDAO<TaskGtn>
    {
        public TaskWebDAO(UnitOfWorkBase unitOfWork) : base(unitOfWork) { }

        protected override string DateField
        {
            get { return "Date"; }
        }

        /// <summary>
        /// One page of the tasks of the inspector and of the inspectors who delegated to them, in
        /// the period, searched and sorted (newest first when no sort is given); count is the total.
        /// </summary>
        public IList<TaskGtnView> GetAllWithPaging(long inspectorId, DateTime? startDate, DateTime? endDate, int page, int limit,
            string sort, string search, List<long> delegatedInspectorIds, out int count)
        {
            var inspectorIds = (delegatedInspectorIds ?? new List<long>()).Concat(new[] { inspectorId }).ToList();
            var param = new RegisterQueryParam { StartDate = startDate, EndDate = endDate, page = page, limit = limit, search = search };
            var sorting = SortingValue.Parse(sort) ?? new SortingValue("Date", OrderType.Desc);
            return ListQuery(Set.Where(x => x.Inspector_Id.HasValue && inspectorIds.Contains(x.Inspector_Id.Value)), param, sorting, out count)
                .Select(x => new TaskGtnView { Id = x.Id, Date = x.Date, Inspector_Id = x.Inspector_Id, Text = x.Text })
                .ToList();
        }
    }

    public class TaskGtnStatusDAO : AbstractDAO<TaskGtnStatus>
    {
        public TaskGtnStatusDAO(UnitOfWorkBase unitOfWork) : base(unitOfWork) { }
    }

    public class TaskGtnStatusTypeDAO : AbstractDAO<TaskStatusType>
    {
        public TaskGtnStatusTypeDAO(UnitOfWorkBase unitOfWork) : base(unitOfWork) { }
    }
}
