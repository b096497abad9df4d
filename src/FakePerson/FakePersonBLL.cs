using IS.DaldeNia.BLL.Common.Common;
using IS.DaldeNia.Core.Configuration.Constants.Options;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Core.Data.Infrastructure;
using IS.DaldeNia.Core.Data.Infrastructure.ParamQuery;
using IS.DaldeNia.Core.Data.Infrastructure.ParamQuery.NSI;
using IS.DaldeNia.DAL.Common;
using IS.DaldeNia.DAL.Registration;
using IS.DaldeNia.DAL.Stealing;
using IS.DaldeNia.Platform.BLL;
using IS.DaldeNia.Platform.BLL.GetItemStrategy;
using IS.DaldeNia.Platform.BLL.Interface;
using IS.DaldeNia.Platform.BLL.Strategies;
using IS.DaldeNia.Platform.Core.Data;
using IS.DaldeNia.Platform.Core.Data.Enums;
using IS.DaldeNia.Platform.Core.Data.Exceptions;
using IS.DaldeNia.Platform.Core.Data.Infrastructure;
using IS.DaldeNia.Platform.Core.Data.Infrastructure.ParamQuery;
using IS.DaldeNia.Platform.DAL.Common;
using IS.DaldeNia.Platform.DAL.Common.Criteria;
using IS.DaldeNia.Platform.DAL.Common.Infrastructure.Criteria;
using IS.DaldeNia.Platform.DAL.Common.Infrastructure.Criteria.Enum;
using IS.DaldeNia.Platform.DAL.Common.Infrastructure.Criteria.Order;
using IS.DaldeNia.Platform.DAL.Common.Infrastructure.Criteria.Restrict;
using IS.DaldeNia.Platform.DAL.Common.Infrastructure.Criteria.Strategy;
using IS.DaldeNia.Platform.DAL.Common.Infrastructure.Criteria.Strategy.Creater;
using IS.DaldeNia.Platform.DAL.Common.Infrastructure.Criteria.Strategy.Creater.Distinct;
using IS.DaldeNia.Platform.DAL.Common.Infrastructure.Criteria.Strategy.Paging;
using System.Collections.Generic;
using IS.DaldeNia.DAL.NSI;
using IS.DaldeNia.Platform.DAL.Common.StatementsContainer;
using System.Transactions;
using IS.DaldeNia.Core.Data.Infrastructure.ParamQuery.NSI.CarReferences;
using IS.DaldeNia.BLL.Common.Interfaces.Sort.CarReferences;

namespace IS.DaldeNia.BLL.NSI.FakePerson
{
    /// <summary>
    /// Reads persons straight through its own PersonDAO on the shared unit of work.
    /// </summary>
    public class FakePersonBLL : BaseBLL<Person>
    {
        protected PersonDAO personDAO;

        public FakePersonBLL(List<UserRights> userRights, UnitOfWorkBase uow)
            : base(userRights, uow)
        {
            personDAO = new PersonDAO(uow);
        }
        
        /// <summary>
        /// This hides any base GetById and goes to the DAO directly, so the base class's item
        /// strategies and rights checks are not applied here.
        /// </summary>
        public Person GetById(long id)
        {
            return personDAO.GetById(id);
        }
    }
}
