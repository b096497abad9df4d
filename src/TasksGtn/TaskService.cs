using System;
using System.Collections.Generic;
using System.Linq;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.DAL.Common;
using IS.DaldeNia.DAL.NSI;
using IS.DaldeNia.Platform.Core.Data;
using IS.DaldeNia.Platform.DAL.Common;

namespace IS.DaldeNia.BLL.NSI.TasksGtn
{
    /// <summary>
    /// Сервис для работы с задачами
    /// </summary>
    public class TaskService : ITaskService
    {
        private TaskWebDAO _dao;
        private UnitOfWork _unitOfWork;
        private Platform.Core.Data.Inspector _currentInspector;
        private List<long> _delegatedInspectorIds;

        private ITaskGtnStatusService _statusService;
        private bool _isOwnUnitOfWork;

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <remarks>
        /// Закрытый, чтобы нельзя было сконструировать без необходимых параметров
        /// </remarks>
        private TaskService() { }

        public TaskService(Platform.Core.Data.Inspector currentInspector, List<long> delegatedInspectors)
            : this(new UnitOfWork(false), currentInspector, delegatedInspectors)
        {
            _isOwnUnitOfWork = true;
        }

        public TaskService(UnitOfWork unitOfWork, Platform.Core.Data.Inspector currentInspector, List<long> delegatedInspectors)
            : this(unitOfWork, new TaskWebDAO(unitOfWork), currentInspector, delegatedInspectors)
        {
        }

        public TaskService(UnitOfWork unitOfWork, IAbstractDAO<TaskGtn> taskGtnDAO, Platform.Core.Data.Inspector currentInspector,
            List<long> delegatedInspectors = null)
        {
            // The status service shares this unit of work, and disposing it disposes that unit of
            // work.
            _statusService = new TaskGtnStatusService(unitOfWork, currentInspector);
            _currentInspector = currentInspector;
            _unitOfWork = unitOfWork;
            // Any DAO other than TaskWebDAO leaves _dao null, and then GetTasks and GetTask fail.
            _dao = taskGtnDAO as TaskWebDAO;
            // A supplied list, even an empty one, skips the database lookup of delegated
            // inspectors.
            if (delegatedInspectors != null)
            {
                _delegatedInspectorIds = delegatedInspectors;
                return;
            }

            var dao = new DelegatedRightsDAO(_unitOfWork);
            _delegatedInspectorIds = dao.GetDelegatedInspectorIdsForInspector(_currentInspector.Id);
        }

        /// <summary>
        /// Disposes the status service, and with it the unit of work, only when this service
        /// created that unit of work; a unit of work given by the caller stays the caller's.
        /// </summary>
        public void Dispose()
        {
            if (_isOwnUnitOfWork)
            {
                _statusService.Dispose();
            }
        }

        /// <summary>
        /// Получить список сотрудников, которые могут быть выбраны как ответственные за исполнение задачи
        /// </summary>
        /// <returns>список сотрудников</returns>
        public IList<Platform.Core.Data.Inspector> GetResponsibleInspectors()
        {
            // A separate unit of work is used, so the lookup is independent of the service's own
            // unit of work.
            using (var uow = new UnitOfWork(false))
            {
                List<Platform.Core.Data.Inspector> result = null;

                var dao = new Platform.DAL.Common.InspectorDAO(uow);
                // The inspectorate is loaded on demand and cached on the current inspector object.
                // A null current inspector still fails on the next line.
                if (_currentInspector?.Inspectorate == null)
                {
                    if (_currentInspector.Inspectorate_Id != null)
                    {
                        _currentInspector.Inspectorate =
                            new Platform.DAL.Common.InspectorateDAO(uow).GetById((long)_currentInspector.Inspectorate_Id);
                    }
                }

                // A positive code limits the choice to that inspectorate's inspectors; no
                // inspectorate, or a null or non-positive code, falls back to all active inspectors.
                if (_currentInspector.Inspectorate?.Code > 0)
                {
                    result = dao.GetByInspectorateCode(_currentInspector.Inspectorate.Code.Value).ToList();
                }
                else
                {
                    result = dao.GetAllActive().ToList();
                }

                // The current inspector is never offered as responsible.
                result = result.Where(x => x.Id != _currentInspector.Id).ToList();

                return result;
            }
        }

        /// <summary>
        /// Возвращает список задач
        /// </summary>
        /// <param name="taskQueryParam">параметры запроса</param>
        /// <param name="count">общее количество</param>
        /// <returns>объекты</returns>
        public IList<TaskGtnView> GetTasks(TaskQueryParam taskQueryParam, out int count)
        {
            if (taskQueryParam == null)
            {
                throw new Exception("TaskService; метод GetTasks. Не переданы параметры");
            }

            // Defaults are page 1 with 40 rows per page. The delegated inspectors widen the
            // visible set beyond the current inspector.
            return _dao.GetAllWithPaging(_currentInspector.Id,
                taskQueryParam.StartDate, taskQueryParam.EndDate,
                taskQueryParam.page ?? 1,
                taskQueryParam.limit ?? 40,
                taskQueryParam.sort, taskQueryParam.search, _delegatedInspectorIds, out count);
        }

        /// <summary>
        /// Получить данные задачи
        /// </summary>
        /// <param name="id">идентификатор</param>
        /// <returns>объект задачи</returns>
        public TaskGtn GetTask(long id)
        {
            var item = _dao.GetById(id);
            if (item == null)
            {
                throw new Exception($"Не найдена задача с id = {id}");
            }

            return item;
        }

        /// <summary>
        /// Инициализация полей для новой задачи
        /// </summary>
        /// <param name="taskGtn">объект задачи. Должен быть задан у него Id</param>
        /// <returns>заполненный объект</returns>
        public TaskGtn InitTask(TaskGtn taskGtn)
        {
            // A null argument yields a fresh task, and a task that already has a positive Id is
            // rejected.
            if (taskGtn == null)
            {
                taskGtn = new TaskGtn();
            }
            else if (taskGtn.Id > 0)
            {
                throw new Exception("Инициализация полей возможно только для новой задачи!");
            }

            taskGtn.Date = DateTime.Now;
            taskGtn.Inspector_Id = _currentInspector.Id;

            return taskGtn;
        }


        /// <summary>
        /// Получить идентификатор последнего статуса задачи
        /// </summary>
        /// <param name="taskGtn_Id">идентификатор задачи</param>
        /// <returns>идентификатор</returns>
        public long GetLastStatus_Id(long? taskGtn_Id)
        {
            // A missing or zero id means a new task, whose status is type 1, the same as
            // GetFirstStatus.
            if (taskGtn_Id == null || taskGtn_Id == 0)
            {
                return 1;
            }

            var taskGtn = GetTask((long)taskGtn_Id);

            // A task with an empty status list has no last status yet and, like a new task, gets
            // type 1.
            return GetLastStatus(taskGtn)?.TaskStatusType_Id.Value ?? 1;
        }


        /// <summary>
        /// Получить последний статус задачи
        /// </summary>
        /// <param name="taskGtn">объект задачи</param>
        /// <returns>объект статуса задачи</returns>
        public TaskGtnStatus GetLastStatus(TaskGtn taskGtn)
        {
            if (taskGtn.TaskGtnStatus == null)
            {
                throw new Exception("Не инициализирован список статусов у задачи. Метод GetLastStatus; TaskService");
            }

            // The newest status is chosen by Date; for equal dates the pick is not defined. An
            // empty list returns null.
            return taskGtn.TaskGtnStatus.OrderByDescending(x => x.Date).FirstOrDefault();
        }


        /// <summary>
        /// добавить статус для задачи (для инспектора) 
        /// </summary>
        /// <param name="item">объект задачи</param>
        /// <param name="taskStatusType_Id">идентификатор статуса</param>
        public bool AddNewStatus(TaskGtn item, long taskStatusType_Id)
        {
            var lastStatus = GetLastStatus(item);
            // A status is appended only when it differs from the current one, so repeating a
            // status adds nothing and returns false.
            if (lastStatus == null || lastStatus.TaskStatusType_Id != taskStatusType_Id)
            {
                var newStatus = _statusService.CreateStatus(item.Id, taskStatusType_Id);
                // The status is only added to the collection; saving it is left to the unit of
                // work.
                item.TaskGtnStatus.Add(newStatus);
                return true;
            }

            return false;

        }
    }
}
