using IS.DaldeNia.BLL.Common;
using IS.DaldeNia.Core.Data;

namespace IS.DaldeNia.BLL.NSI.TasksGtn
{
    /// <summary>
    /// Интерфейс сервиса статусов задачи ВКС
    /// </summary>
    public interface ITaskGtnStatusService : IServiceBL
    {
        /// <summary>
        /// The status type a new task starts with.
        /// </summary>
        TaskStatusType GetFirstStatus();

        TaskGtnStatus CreateStatus(long task_Id, long statusType_Id);
    }
}
