/*
 * Provides create, read, update and delete operations for registration-action constraint types.
 * Rights are checked with OnlyMainInspectorateValidateRightItem. Adding an item uses a
 * type-specific add strategy instead of the default one. Reads and writes both go through
 * CarConstraintTypeDAO, and lists are sorted by Name by default.
 */
using IS.DaldeNia.BLL.NSI.CreateStrategy;
using IS.DaldeNia.DAL.Common;
using IS.DaldeNia.DAL.Registration;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Platform.BLL;
using IS.DaldeNia.Platform.BLL.Infrastructure.Enum;
using IS.DaldeNia.Platform.BLL.Validate;
using IS.DaldeNia.Platform.Core.Data;
using IS.DaldeNia.Platform.DAL.Common;
using System.Collections.Generic;

namespace IS.DaldeNia.BLL.NSI
{
    /// <summary>
    /// BLL для работы с таблицей "Тип ограничения на регистрационное действие"
    /// </summary>
    public class CarConstraintTypeBLL : AbstractCRUDBLL<CarConstraintType>
    {
        public CarConstraintTypeBLL(List<UserRights> userRights, UnitOfWorkBase uow)
            : base(userRights, uow, new OnlyMainInspectorateValidateRightItem())
        {
            // This replacement runs after the base constructor has set up the strategy factory.
            // Only the Add strategy changes; select, update and delete keep the defaults.
            GetItemStrategyFactory().ReplaceStrategy(Platform.Core.Data.Enum.ExecuteType.Add, new CarConstraintTypeAddGetItemStrategy(GetCRUDDAO(), uow));
        }

        protected override IAbstractGetAllDAO GetAllDAO()
        {
            return GetDAOFactory().GetDAO<CarConstraintTypeDAO, IAbstractGetAllDAO>();
        }

        public override IAbstractDAO<CarConstraintType> GetCRUDDAO()
        {
            return GetDAOFactory().GetDAO<CarConstraintTypeDAO, IAbstractDAO<CarConstraintType>>();
        }

        protected override SortingValue DefaultSortGetAll()
        {
            // With no sort from the caller, lists are ordered by Name.
            return new SortingValue("Name");
        }

    }
}
