using IS.DaldeNia.DAL.Common;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Platform.BLL;
using IS.DaldeNia.Platform.BLL.Infrastructure.Enum;
using IS.DaldeNia.Platform.Core.Data;
using IS.DaldeNia.Platform.DAL.Common;
using System.Collections.Generic;

namespace IS.DaldeNia.BLL.NSI
{
    /// <summary>
    /// Read-only access to autocomplete types. It lists them sorted by Title and looks up a single
    /// type by its code through the type DAO. AutoCompleteBLL creates an instance of this class and
    /// passes it to its add strategy.
    /// </summary>
    public class AutoCompleteTypeBLL : BaseBLL<AutoCompleteType>
    {
        public AutoCompleteTypeBLL(List<UserRights> userRights, UnitOfWorkBase uow)
            : base(userRights, uow)
        {
            
        }

        protected override IAbstractGetAllDAO GetAllDAO()
        {
            return GetDAOFactory().GetDAO<AutoCompleteTypeDAO, IAbstractGetAllDAO>();
        }

        protected override SortingValue DefaultSortGetAll()
        {
            // With no sort from the caller, lists are ordered by the Title column.
            return new SortingValue("Title");
        }

        public AutoCompleteType GetByCode(string typeCode)
        {
            // Each call gets the DAO from the factory and returns whatever its GetByCode returns
            // for the given code.
            return GetDAOFactory().GetDAO<AutoCompleteTypeDAO, IAutoCompleteTypeDAO>().GetByCode(typeCode);
        }
    }
}
