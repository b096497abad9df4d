/*
 * Business layer over Person. GetById reads through a PersonDAO that the class builds itself on
 * the given unit of work and returns that DAO's result as it is.
 */
using IS.DaldeNia.BLL.Common.Common;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Core.Data.Infrastructure.ParamQuery;
using IS.DaldeNia.Core.Data.Infrastructure.ParamQuery.NSI;
using IS.DaldeNia.DAL.Common;
using IS.DaldeNia.DAL.Registration;
using IS.DaldeNia.DAL.Stealing;
using IS.DaldeNia.Platform.BLL;
using IS.DaldeNia.Platform.BLL.GetItemStrategy;
using IS.DaldeNia.Platform.BLL.Interface;
using IS.DaldeNia.Platform.Core.Data;
using IS.DaldeNia.Platform.Core.Data.Infrastructure.ParamQuery;
using IS.DaldeNia.Platform.DAL.Common;
using System.Collections.Generic;
using IS.DaldeNia.DAL.NSI;
using System.Transactions;

namespace IS.DaldeNia.BLL.NSI.FakePerson
{
    public class FakePersonBLL : BaseBLL<Person>
    {
        /// <summary>
        /// Created in the constructor over the same unit of work that is passed to the base class.
        /// </summary>
        protected PersonDAO personDAO;

        public FakePersonBLL(List<UserRights> userRights, UnitOfWorkBase uow)
            : base(userRights, uow)
        {
            personDAO = new PersonDAO(uow);
        }
        
        /// <summary>
        /// Nothing is added on top of personDAO.GetById, so the result and behaviour for an unknown
        /// id are those of the DAO.
        /// </summary>
        public Person GetById(long id)
        {
            return personDAO.GetById(id);
        }
    }
}
