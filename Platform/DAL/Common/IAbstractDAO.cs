using System.Collections;
using IS.DaldeNia.Platform.BLL.Infrastructure.Enum;
using IS.DaldeNia.Platform.Core.Data.Infrastructure.ParamQuery;

namespace IS.DaldeNia.Platform.DAL.Common
{
    /// <summary>
    /// Reads and changes one entity type on a unit of work.
    /// </summary>
    public interface IAbstractDAO<T>
    {
        T GetById(long id);

        /// <summary>
        /// A new entity, already added to the unit of work.
        /// </summary>
        T Create();

        void Add(T item);

        void Delete(T item);
    }

    /// <summary>
    /// Lists rows filtered by a query parameter, sorted and paged; total counts them unpaged.
    /// </summary>
    public interface IAbstractGetAllDAO
    {
        IList GetAll(BaseQueryParam param, SortingValue sort, out int total);
    }

    public interface ITotalCounter
    {
        int Total { get; }
    }

    public class TotalCounter : ITotalCounter
    {
        public TotalCounter(int total)
        {
            Total = total;
        }

        public int Total { get; }
    }

    /// <summary>
    /// Reads option values by option id.
    /// </summary>
    public interface IGetOption
    {
        bool GetOptionBoolean(long optionId);

        string GetOptionString(long optionId);
    }

    /// <summary>
    /// Options of the platform itself.
    /// </summary>
    public interface IPlatformOptionDAO
    {
        /// <summary>
        /// The folder that holds stored files: report templates, inspectorate reports, photocopies.
        /// </summary>
        string FileStorePath { get; }
    }
}
