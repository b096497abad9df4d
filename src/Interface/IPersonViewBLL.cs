/*
 * Person view service contract that adds a by-id lookup for the operation person form.
 */
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Platform.BLL.Interface;
using IS.DaldeNia.Platform.Core.Data.Infrastructure.ParamQuery;

namespace IS.DaldeNia.BLL.NSI.Interface
{
    public interface IPersonViewBLL : IAbstractCRUDBLL<PersonView>
    {
        PersonView GetByIdForOperationPersonForm(long id);
    }
}
