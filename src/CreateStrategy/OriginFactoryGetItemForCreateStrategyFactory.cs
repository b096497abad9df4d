/*
 * Gives a new OriginFactory its starting values. The factory returns OriginFactoryItemStrategy,
 * which takes the defaults from DefaultItemStrategy and marks the factory active.
 */
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Platform.BLL.CreateItemStrategy;
using IS.DaldeNia.Platform.BLL.CreateItemStrategy.CreateParamTypes.Interface;
using IS.DaldeNia.Platform.BLL.CreateItemStrategy.Strategies;
using IS.DaldeNia.Platform.Core.Data;
using IS.DaldeNia.Platform.DAL.Common;

namespace IS.DaldeNia.BLL.NSI.CreateStrategy
{
    public class OriginFactoryGetItemForCreateStrategyFactory : GetItemForCreateStrategyFactory<OriginFactory>
    {
        public OriginFactoryGetItemForCreateStrategyFactory(UnitOfWorkBase uow, ICreateParam param, Inspector inspector, Inspectorate inspectorate)
            : base(uow, param, inspector, inspectorate)
        {
        }

        protected override IGetItemForCreateStrategy<OriginFactory> GetStrategy()
        {
            // The strategy is built from the factory's unit of work and create parameter.
            return new OriginFactoryItemStrategy(this.uow, this.param);
        }
    }

    public class OriginFactoryItemStrategy : DefaultItemStrategy<OriginFactory>
    {
        public OriginFactoryItemStrategy(UnitOfWorkBase uow, ICreateParam createParam)
            : base(uow, createParam)
        {
        }

        public override OriginFactory Get()
        {
            var item = base.Get();

            // Set after base.Get(), so a new factory starts out active whatever value the base
            // produced.
            item.IsActive = true;

            return item;
        }
    }
}
