using IS.DaldeNia.Platform.BLL.Interface;

namespace IS.DaldeNia.BLL.NSI.Interface
{
    /// <summary>
    /// Plain CRUD over the common persons.
    /// </summary>
    public interface IPersonBLL<T> : IAbstractCRUDBLL<T> where T : class, new()
    {
    }
}
