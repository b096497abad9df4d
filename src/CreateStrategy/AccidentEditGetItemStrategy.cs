/*
 * Edit strategy for Accident: after the base strategy builds the item, IsNotStandardGrz is set
 * from that item's GRZ value.
 */
using IS.DaldeNia.BLL.Common.Common;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.DAL.Stealing;
using IS.DaldeNia.Platform.BLL.GetItemStrategy;
using IS.DaldeNia.Platform.DAL.Common;

namespace IS.DaldeNia.BLL.NSI.CreateStrategy
{
    public class AccidentEditGetItemStrategy : EditItemStrategy<Accident>
    {
        public AccidentEditGetItemStrategy(IAbstractDAO<Accident> dao, UnitOfWorkBase uow)
            : base(dao, uow)
        {
        }

        protected override Accident CreateItem(Accident item)
        {
            var res = base.CreateItem(item);

            // The flag is computed on the returned object, so it follows that object's GRZ.
            res.IsNotStandardGrz = CheckGRZ.IsNotStandardGrz(res.GRZ);

            return res;
        }
    }
}
