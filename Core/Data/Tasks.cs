/*
 * Models inspector tasks: a TaskGtn holds one inspector's dated text and gathers TaskGtnStatus
 * records, each tied back by TaskGtn_Id and naming a TaskStatusType, while TaskGtnView copies the
 * task's four plain fields without its statuses for list rows.
 */
using System;
using System.Collections.Generic;

namespace IS.DaldeNia.Core.Data
{
    /// <summary>
    /// A task of an inspector, with the history of its statuses.
    /// </summary>
    public class TaskGtn
    {
        public long Id { get; set; }
        public DateTime Date { get; set; }
        public long? Inspector_Id { get; set; }
        public string Text { get; set; }
        /// <summary>
        /// Starts as an empty set rather than null, so statuses can be added to a new task straight
        /// away.
        /// </summary>
        public ICollection<TaskGtnStatus> TaskGtnStatus { get; set; } = new HashSet<TaskGtnStatus>();
    }

    public class TaskGtnStatus
    {
        public long Id { get; set; }
        public DateTime Date { get; set; }
        public long? Inspector_Id { get; set; }
        public long? TaskGtn_Id { get; set; }
        public long? TaskStatusType_Id { get; set; }
    }

    public class TaskStatusType
    {
        public long Id { get; set; }
        public string Name { get; set; }
    }

    /// <summary>
    /// A task as a list row.
    /// </summary>
    public class TaskGtnView
    {
        public long Id { get; set; }
        public DateTime Date { get; set; }
        public long? Inspector_Id { get; set; }
        public string Text { get; set; }
    }
}
