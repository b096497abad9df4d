/*
 * Gives a new item from T's parameterless constructor. It keeps the unit of work and create
 * parameters for subclasses that override Get.
 */
using IS.DaldeNia.Platform.BLL.CreateItemStrategy.CreateParamTypes.Interface;
using IS.DaldeNia.Platform.DAL.Common;

namespace IS.DaldeNia.Platform.BLL.CreateItemStrategy.Strategies
{
    /// <summary>
    /// A new item with the defaults of its class.
    /// </summary>
    public class DefaultItemStrategy<T> : IGetItemForCreateStrategy<T> where T : class, new()
    {
        protected UnitOfWorkBase uow;
        protected ICreateParam createParam;
        private DAOFactory daoFactory;

        public DefaultItemStrategy(UnitOfWorkBase uow, ICreateParam createParam)
        {
            this.uow = uow;
            this.createParam = createParam;
        }

        public virtual T Get()
        {
            return new T();
        }

        protected DAOFactory GetDAOFactory()
        {
            // The DAO factory is made on the first call over the constructor's unit of work and
            // reused afterwards.
            return daoFactory ?? (daoFactory = new DAOFactory(uow));
        }
    }
}
