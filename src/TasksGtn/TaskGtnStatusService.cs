/*
 * Builds task status records and finds the status type a new task starts with. Status types are
 * read through a TaskGtnStatusTypeDAO built on the same unit of work that the constructor
 * receives. CreateStatus only builds an unsaved object stamped with the current inspector and the
 * time. TaskService.AddNewStatus then adds that object to the task's status list. Dispose disposes
 * the shared unit of work, so TaskService calls it only when it created that unit of work itself.
 */
using System;
using IS.DaldeNia.BLL.Common;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.DAL.Common;
using IS.DaldeNia.DAL.NSI;
using IS.DaldeNia.Platform.Core.Data;
using IS.DaldeNia.Platform.DAL.Common;

namespace IS.DaldeNia.BLL.NSI.TasksGtn
{
    /// <summary>
    /// Сервис для работы со статусами задач
    /// </summary>
    public class TaskGtnStatusService : ITaskGtnStatusService, IServiceBL
    {
        private UnitOfWork _unitOfWork;
        private Platform.Core.Data.Inspector _currentInspector;
        private TaskGtnStatusDAO _dao;
        private TaskGtnStatusTypeDAO _daoStatusType;

        public TaskGtnStatusService(UnitOfWork unitOfWork, Platform.Core.Data.Inspector currentInspector)
            : this(unitOfWork, new TaskGtnStatusDAO(unitOfWork), currentInspector)
        {
        }
        public TaskGtnStatusService(UnitOfWork unitOfWork, IAbstractDAO<TaskGtnStatus> taskGtnStatusDAO, 
            Platform.Core.Data.Inspector currentInspector)
        {
            _currentInspector = currentInspector;
            _unitOfWork = unitOfWork;
            // The cast yields null when the given DAO is any other implementation of
            // IAbstractDAO<TaskGtnStatus>.
            _dao = taskGtnStatusDAO as TaskGtnStatusDAO;
            _daoStatusType = new TaskGtnStatusTypeDAO(_unitOfWork);
        }

        public void Dispose()
        {
            _unitOfWork.Dispose();
        }

        /// <summary>
        /// Получить первый статус
        /// </summary>
        /// <returns>объект</returns>
        public TaskStatusType GetFirstStatus()
        {
            // Status type id 1 is fixed here. TaskService.GetLastStatus_Id returns the same 1 for
            // a new task or for a task with no statuses.
            var item = _daoStatusType.GetById(1);
            if (item == null)
            {
                throw new Exception("Не удалось получить первый статус для создания задачи");
            }

            return item;
        }

        /// <summary>
        /// Создать новый статус для задачи
        /// </summary>
        /// <param name="task_Id">идентификатор задачи</param>
        /// <param name="statusType_Id">идентификатор статуса</param>
        /// <returns>дочерний объект статуса задачи</returns>
        public TaskGtnStatus CreateStatus(long task_Id, long statusType_Id)
        {
            // Date is DateTime.Now, and TaskService.GetLastStatus picks the status with the latest
            // Date, so a status made now becomes the last one once it is added to the task.
            // _currentInspector must not be null, or reading its Id throws.
            var item = new TaskGtnStatus
            {
                Date = DateTime.Now,
                Inspector_Id = _currentInspector.Id,
                TaskGtn_Id = task_Id,
                TaskStatusType_Id = statusType_Id,
            };

            return item;
        }
    }
}
