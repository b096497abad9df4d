/*
 * Supplies the starting values for a new Accident. The factory returns AccidentAddItemStrategy,
 * which takes the base defaults and then sets the current date and time, the crash accident type
 * and the next accident number.
 */
using System;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.DAL.NSI;
using IS.DaldeNia.DAL.Stealing;
using IS.DaldeNia.Platform.BLL.CreateItemStrategy;
using IS.DaldeNia.Platform.BLL.CreateItemStrategy.CreateParamTypes.Interface;
using IS.DaldeNia.Platform.BLL.CreateItemStrategy.Strategies;
using IS.DaldeNia.Platform.BLL.GetItemStrategy;
using IS.DaldeNia.Platform.Core.Data;
using IS.DaldeNia.Platform.DAL.Common;

namespace IS.DaldeNia.BLL.NSI.CreateStrategy
{
    public class AccidentGetItemForCreateStrategyFactory : GetItemForCreateStrategyFactory<Accident>
    {
        public AccidentGetItemForCreateStrategyFactory(UnitOfWorkBase uow, ICreateParam param, Inspector inspector, Inspectorate inspectorate)
            : base(uow, param, inspector, inspectorate)
        {
        }

        protected override IGetItemForCreateStrategy<Accident> GetStrategy()
        {
            // Only the unit of work and the create parameter are handed on to the strategy.
            return new AccidentAddItemStrategy(this.uow, this.param);
        }
    }

    public class AccidentAddItemStrategy : DefaultItemStrategy<Accident>
    {
        public AccidentAddItemStrategy(UnitOfWorkBase uow, ICreateParam createParam)
            : base(uow, createParam)
        {
        }

        public override Accident Get()
        {
            var item = base.Get();


            // DateTime.Now gives the local time at the moment the item is prepared.
            item.Date = DateTime.Now;
            item.AccidentType_Id = Core.Data.Consts.AccidentTypeConsts.Crash;

            // The number is one above the largest stored number: a maximum of 41 gives 42.
            item.Number = GetDAOFactory().GetDAO<AccidentDAO, IAccidentDAO>()
                                              .GetMaxNumber() + 1;

            return item;
        }
    }
}
