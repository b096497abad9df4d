/*
 * Gives each new CarConstraintType an id computed in code: one above the largest stored id. The id
 * is written to both the result and the incoming item.
 */
using System;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.DAL.Registration;
using IS.DaldeNia.Platform.BLL.GetItemStrategy;
using IS.DaldeNia.Platform.DAL.Common;

namespace IS.DaldeNia.BLL.NSI.CreateStrategy
{
    /// <summary>
    /// Стратегия по заполнению идентификатора для стратегии по добавлению.
    /// </summary>
    public class CarConstraintTypeAddGetItemStrategy : AddItemStrategy<CarConstraintType>
    {
        public CarConstraintTypeAddGetItemStrategy(IAbstractDAO<CarConstraintType> dao, UnitOfWorkBase uow)
            : base(dao, uow)
        {
        }

        /// <summary>
        /// Создание нового объекта.
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        protected override CarConstraintType CreateItem(CarConstraintType item)
        {
            var res = base.CreateItem(item);
                        
            // The DAO must implement ICarConstraintTypeDAO to supply the maximum id. Any other DAO
            // makes creation throw.
            if (dao is ICarConstraintTypeDAO)
            {
                var carConstraintTypeDAO = dao as ICarConstraintTypeDAO;
                // An empty table gives a null maximum, so the first id is 1. A maximum of 7 gives
                // 8.
                var maxId = carConstraintTypeDAO.GetMaxId() ?? 0;
                res.Id = maxId + 1;
                // The incoming item gets the same id, so the caller's object matches the created
                // one.
                item.Id = res.Id;
            }
            else
                throw new Exception("Класс CRUD не является ICarConstraintTypeDAO.");
                      
            return res;
        }
    }
}
