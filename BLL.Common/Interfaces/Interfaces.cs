/*
 * Two reading contracts: one turns an inspector's option into a flag, the other fetches one entity
 * by id.
 */
using IS.DaldeNia.Platform.Core.Data.Infrastructure.ParamQuery;

namespace IS.DaldeNia.BLL.Common.Interfaces
{
    public interface IUserOptionWebBLL
    {
        bool GetOptionBoolean(long inspectorId, string optionCode);
    }

    /// <summary>
    /// Reading of one entity type.
    /// </summary>
    public interface IBaseBLL<T, TQ> where TQ : BaseQueryParam
    {
        T GetById(long id);
    }
}
