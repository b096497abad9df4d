using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Platform.Core.Data;
using System.Collections.Generic;

namespace IS.DaldeNia.BLL.NSI.TasksGtn
{
    /// <summary>
    /// Интерфейс сервиса задачи ВКС
    /// </summary>
    public interface ITaskService
    {
        TaskGtn GetTask(long id);

        IList<TaskGtnView> GetTasks(TaskQueryParam param, out int count);

        IList<Inspector> GetResponsibleInspectors();

        TaskGtnStatus GetLastStatus(TaskGtn taskGtn);

        /// <summary>
        /// Takes a nullable id, so it can be called for a task that is not saved yet.
        /// </summary>
        long GetLastStatus_Id(long? taskGtn_Id);

        /// <summary>
        /// Prepares a new task before its first save.
        /// </summary>
        TaskGtn InitTask(TaskGtn taskGtn);

        /// <summary>
        /// Appends a status of the given type to the task, keeping earlier statuses as history;
        /// reports success.
        /// </summary>
        bool AddNewStatus(TaskGtn model, long taskStatusType_Id);
    }
}
