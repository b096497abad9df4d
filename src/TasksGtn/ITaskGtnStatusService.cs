using IS.DaldeNia.BLL.Common;
using IS.DaldeNia.Core.Data;

namespace IS.DaldeNia.BLL.NSI.TasksGtn
{
    /// <summary>
    /// Сервис для работы со статусами задач
    /// Интерфейс сервиса статусов задачи ВКС
    /// </summary>
    public interface ITaskGtnStatusService : IServiceBL
    {
        /// <summary>
        /// Получить первый статус
        /// The status type a new task starts with.
        /// </summary>
        /// <returns>объект</returns>
        TaskStatusType GetFirstStatus();

        /// <summary>
        /// Создать новый статус для задачи
        /// </summary>
        /// <param name="task_Id">идентификатор задачи</param>
        /// <param name="statusType_Id">идентификатор статуса</param>
        /// <returns>дочерний объект статуса задачи</returns>
        TaskGtnStatus CreateStatus(long task_Id, long statusType_Id);
    }
}
