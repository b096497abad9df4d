using System;
using System.Collections.Generic;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.DAL.Common;
using IS.DaldeNia.DAL.NSI;
using IS.DaldeNia.Platform.Core.Data;
using IS.DaldeNia.Platform.DAL.Common;

namespace IS.DaldeNia.BLL.NSI.TasksGtn
{
    /// <summary>
    /// Интерфейс сервиса для работы с задачами
    /// Интерфейс сервиса задачи ВКС
    /// </summary>
    public interface ITaskService : IDisposable
    {
        /// <summary>
        /// Получить список сотрудников, которые могут быть выбраны как ответственные за исполнение задачи
        /// </summary>
        /// <returns>список сотрудников</returns>
        IList<Platform.Core.Data.Inspector> GetResponsibleInspectors();

        /// <summary>
        /// Возвращает список задач
        /// </summary>
        /// <param name="taskQueryParam">параметры запроса</param>
        /// <param name="count">общее количество</param>
        /// <returns>объекты</returns>
        IList<TaskGtnView> GetTasks(TaskQueryParam taskQueryParam, out int count);

        /// <summary>
        /// Получить данные задачи
        /// </summary>
        /// <param name="id">идентификатор</param>
        /// <returns>объект задачи</returns>
        TaskGtn GetTask(long id);

        /// <summary>
        /// Инициализация полей для новой задачи
        /// Prepares a new task before its first save.
        /// </summary>
        /// <param name="taskGtn">объект задачи. Должен быть задан у него Id</param>
        /// <returns>заполненный объект</returns>
        TaskGtn InitTask(TaskGtn taskGtn);

        /// <summary>
        /// Получить идентификатор последнего статуса задачи
        /// Takes a nullable id, so it can be called for a task that is not saved yet.
        /// </summary>
        /// <param name="taskGtn_Id">идентификатор задачи</param>
        /// <returns>идентификатор</returns>
        long GetLastStatus_Id(long? taskGtn_Id);

        /// <summary>
        /// Получить последний статус задачи
        /// </summary>
        /// <param name="taskGtn">объект задачи</param>
        /// <returns>объект статуса задачи</returns>
        TaskGtnStatus GetLastStatus(TaskGtn taskGtn);

        /// <summary>
        /// добавить статус для задачи (для инспектора) 
        /// Appends a status of the given type to the task, keeping earlier statuses as history;
        /// reports success.
        /// </summary>
        /// <param name="item">объект задачи</param>
        /// <param name="taskStatusType_Id">идентификатор статуса</param>
        bool AddNewStatus(TaskGtn item, long taskStatusType_Id);
    }
}
