/*
 * Provides create, read, update and delete operations for accident records, with rights checked by
 * BaseValidateRightItem. The constructor swaps the default select and update item strategies for
 * accident-specific ones. Creating a new item goes through a separate strategy factory that
 * receives the current inspector and inspectorate. List reads use AccidentDAO and are ordered by
 * Number when the caller gives no sort.
 */
using IS.DaldeNia.BLL.NSI.CreateStrategy;
using IS.DaldeNia.DAL.Common;
using IS.DaldeNia.DAL.NSI;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Core.Data.Infrastructure.ParamQuery;
using IS.DaldeNia.Platform.BLL;
using IS.DaldeNia.Platform.BLL.CreateItemStrategy;
using IS.DaldeNia.Platform.BLL.CreateItemStrategy.CreateParamTypes.Interface;
using IS.DaldeNia.Platform.BLL.Infrastructure.Enum;
using IS.DaldeNia.Platform.BLL.Interface;
using IS.DaldeNia.Platform.BLL.Validate;
using IS.DaldeNia.Platform.Core.Data;
using IS.DaldeNia.Platform.DAL.Common;
using System.Collections.Generic;

namespace IS.DaldeNia.BLL.NSI
{
	/// <summary>
	/// BLL для работы со сведениями о ДТП
	/// </summary>
    public class AccidentBLL : AbstractCRUDBLL<Accident, AccidentQueryParam>
	{
		public AccidentBLL(List<UserRights> userRights, UnitOfWorkBase uow) 
			: base(userRights, uow, new BaseValidateRightItem())
		{
            // This runs after the base constructor, so both the strategy factory and the DAO
            // factory are already available; each replacement strategy gets a fresh CRUD DAO and
            // the shared unit of work.
            GetItemStrategyFactory().ReplaceStrategy(Platform.Core.Data.Enum.ExecuteType.Select, new AccidentSelectGetItemStrategy(GetCRUDDAO(), uow));
            GetItemStrategyFactory().ReplaceStrategy(Platform.Core.Data.Enum.ExecuteType.Update, new AccidentEditGetItemStrategy(GetCRUDDAO(), uow));
        }

        /// <summary>
        /// Получить данные таблицы "Сведения ДТП"
        /// </summary>
        /// <returns>Сущность "Сведения ДТП"</returns>
        protected override IAbstractGetAllDAO GetAllDAO()
		{
            return GetDAOFactory().GetDAO<AccidentDAO, IAbstractGetAllDAO>();
		}

		/// <summary>
        /// Получить DAO с оперативным функционалом (добавление, изменение, удаление) таблицы "Сведения ДТП"
		/// </summary>
        /// <returns>Сущность для работы с таблицей "Сведения ДТП"</returns>
        public override IAbstractDAO<Accident> GetCRUDDAO()
		{
            return GetDAOFactory().GetDAO<AccidentDAO, IAbstractDAO<Accident>>();
		}
		protected override SortingValue DefaultSortGetAll()
		{
            // With no sort from the caller, lists are ordered by the Number column.
            return new SortingValue("Number");
        }

        protected override IGetItemForCreateStrategyFactory<Accident> GetCreateItemStrategyFactory(ICreateParam param)
        {
            // The factory is built again on every call, so it captures the caller's create
            // parameters and the current user's inspector and inspectorate at that moment.
            return new AccidentGetItemForCreateStrategyFactory(uow, param, CurrentUserInspector, CurrentUserInspectorate);
        }
    }
}
