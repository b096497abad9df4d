using IS.DaldeNia.Platform.Core.Data.Infrastructure.ParamQuery;
using IS.DaldeNia.Core.Data;

namespace IS.DaldeNia.BLL.NSI.TasksGtn
{
    /// <summary>
    /// Параметры для запроса задачи
    /// </summary>
    public class TaskQueryParam : RegisterQueryParam
    {
        /// <summary>
        /// Идентификатор сотрудника, проверка у которого будет осуществляться
        /// </summary>
        public long? Inspector_Id { get; set; }
    }
}
