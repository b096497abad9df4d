using IS.DaldeNia.Platform.BLL.CreateItemStrategy.CreateParamTypes.Interface;
using IS.DaldeNia.Platform.Core.Data;
using IS.DaldeNia.Platform.DAL.Common;

namespace IS.DaldeNia.Platform.BLL.CreateItemStrategy
{
    /// <summary>
    /// Fills the defaults of a new item.
    /// </summary>
    public interface IGetItemForCreateStrategy<T>
    {
        T Get();
    }

    public interface IGetItemForCreateStrategyFactory<T>
    {
        /// <summary>
        /// A new item with its defaults, not yet added to the unit of work.
        /// </summary>
        T GetItem();
    }

    /// <summary>
    /// Chooses the strategy that creates a new item for the current user.
    /// </summary>
    public abstract class GetItemForCreateStrategyFactory<T> : IGetItemForCreateStrategyFactory<T>
    {
        protected UnitOfWorkBase uow;
        protected ICreateParam param;
        protected Inspector inspector;
        protected Inspectorate inspectorate;

        protected GetItemForCreateStrategyFactory(UnitOfWorkBase uow, ICreateParam param, Inspector inspector, Inspectorate inspectorate)
        {
            this.uow = uow;
            this.param = param;
            this.inspector = inspector;
            this.inspectorate = inspectorate;
        }

        protected abstract IGetItemForCreateStrategy<T> GetStrategy();

        public T GetItem()
        {
            return GetStrategy().Get();
        }
    }
}
