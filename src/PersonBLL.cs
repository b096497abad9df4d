/*
 * Exposes standard create, read, update and delete operations on platform Person records through
 * the person DAO, with no rules of its own beyond those of the base class.
 */
namespace IS.DaldeNia.BLL.NSI
{
    using System.Collections.Generic;
    using IS.DaldeNia.BLL.NSI.Interface;
    using IS.DaldeNia.Platform.BLL;
    using IS.DaldeNia.Platform.DAL.Common;

    public class PersonBLL : AbstractCRUDBLL<Platform.Core.Data.Person>, IPersonBLL<Platform.Core.Data.Person>
    {
        public PersonBLL(List<Platform.Core.Data.UserRights> userRights, UnitOfWorkBase uow)
            : base(userRights, uow)
        {
        }

        public override IAbstractDAO<Platform.Core.Data.Person> GetCRUDDAO()
        {
            return this.GetDAOFactory().GetDAO<DAL.NSI.PersonDAO, IAbstractDAO<Platform.Core.Data.Person>>();
        }
    }
}
