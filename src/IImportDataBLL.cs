using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Platform.BLL.Interface;
using IS.DaldeNia.Platform.Core.Data.Infrastructure.ParamQuery;

namespace IS.DaldeNia.BLL.NSI
{
    /// <summary>
    /// Интерфейс сервиса импорта в соответствии с шаблоном проектирования Decorator
    /// </summary>
    public interface IImportDataBLL<T> : IAbstractCRUDBLL<T>
        where T: ImportData, new()
    {

        /// <summary>
        /// Loads one import record by id for this service's import type.
        /// </summary>
        T GetImportData(long id);
    }
}
