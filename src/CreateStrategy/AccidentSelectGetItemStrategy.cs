/*
 * Select strategy for Accident: on every GetItem, after the base strategy returns the item,
 * IsNotStandardGrz is recomputed from its GRZ value.
 */
using IS.DaldeNia.BLL.Common.Common;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.DAL.Stealing;
using IS.DaldeNia.Platform.BLL.GetItemStrategy;
using IS.DaldeNia.Platform.DAL.Common;

namespace IS.DaldeNia.BLL.NSI.CreateStrategy
{
    public class AccidentSelectGetItemStrategy : SelectItemStrategy<Accident>
    {
        public AccidentSelectGetItemStrategy(IAbstractDAO<Accident> dao, UnitOfWorkBase uow)
            : base(dao, uow)
        {
        }

        public override Accident GetItem(Accident item)
        {
            var res = base.GetItem(item);

            res.IsNotStandardGrz = CheckGRZ.IsNotStandardGrz(res.GRZ);

            return res;
        }
    }
}
