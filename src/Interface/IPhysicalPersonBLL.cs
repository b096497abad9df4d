using IS.DaldeNia.Platform.BLL.Common;
using IS.DaldeNia.Platform.BLL.Interface;

namespace IS.DaldeNia.BLL.NSI.Interface
{
    /// <summary>
    /// Private persons, with the checks of their identity document and address.
    /// </summary>
    public interface IPhysicalPersonBLL<T> : IAbstractCRUDBLL<T> where T : class, new()
    {
        ValidateResult CheckPhysicalPerson(T person);

        void SetPhoneAndEmailToPerson(long idPerson, string phoneNumber, string email);
    }
}
