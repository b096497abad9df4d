using IS.DaldeNia.Platform.BLL;
using IS.DaldeNia.Platform.BLL.Interface;

namespace IS.DaldeNia.BLL.NSI.Interface
{
    /// <summary>
    /// Manufacturing plants; an active one can be deactivated instead of deleted.
    /// </summary>
    public interface IOriginFactoryBLL<T> : IAbstractCRUDBLL<T> where T : class, new()
    {
        ResultSave DeactivateItem(long id);
    }
}
