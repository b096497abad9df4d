/*
 * Manages the origin-factory reference list: list and CRUD DAOs come from the DAO factory, lists
 * sort by name, and new items come from a factory-specific creation strategy. Rights checks and
 * list filters both depend on region option 12, the centralized mark reference setting. List
 * queries are filled with the user's inspectorate and that option before the base defaults apply.
 * Deletion is soft: DeactivateItem clears IsActive and saves the record as an update.
 */
using IS.DaldeNia.BLL.NSI.CreateStrategy;
using IS.DaldeNia.BLL.NSI.Interface;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Core.Data.Infrastructure.ParamQuery.NSI;
using IS.DaldeNia.DAL.NSI;
using IS.DaldeNia.Platform.BLL;
using IS.DaldeNia.Platform.BLL.CreateItemStrategy;
using IS.DaldeNia.Platform.BLL.CreateItemStrategy.CreateParamTypes.Interface;
using IS.DaldeNia.Platform.BLL.Infrastructure.Enum;
using IS.DaldeNia.Platform.BLL.Interface;
using IS.DaldeNia.Platform.BLL.Validate;
using IS.DaldeNia.Platform.Common;
using IS.DaldeNia.Platform.Core.Data;
using IS.DaldeNia.Platform.Core.Data.Enum;
using IS.DaldeNia.Platform.Core.Data.Infrastructure.ParamQuery;
using IS.DaldeNia.Platform.DAL.Common;
using System;
using System.Collections.Generic;

namespace IS.DaldeNia.BLL.NSI
{
    public class OriginFactoryBLL : AbstractCRUDBLL<OriginFactory, OriginFactoryQueryParam>, IOriginFactoryBLL<OriginFactory>
    {
        /// <summary>
        /// Option identifier read both by the rights validator built in the constructor and by the
        /// list query defaults.
        /// </summary>
        internal const long IsCentralizedMarkReferenceOptionId = 12;

        protected IGetOption regionOptionBLL;

        /// <summary>
        /// Created on first access and reused; the rights validator built in the constructor gets
        /// its own, separate RegionOptionBLL instance.
        /// </summary>
        protected virtual IGetOption RegionOptionBLL
        {
            get
            {
                if (regionOptionBLL == null)
                {
                    regionOptionBLL = new RegionOptionBLL(base._userRights, uow);
                }
                return regionOptionBLL;
            }
        }

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="userRights"></param>
        /// <param name="uow"></param>
        public OriginFactoryBLL(List<UserRights> userRights, UnitOfWorkBase uow)
            : base(userRights, uow, new CentralizationDictionaryValidateRightItem(new RegionOptionBLL(userRights, uow), IsCentralizedMarkReferenceOptionId)) { }

        /// <summary>
        /// Получение DAO(реализующего IAbstractGetAllDAO) из DAOFactory
        /// </summary>
        /// <returns></returns>
        protected override IAbstractGetAllDAO GetAllDAO()
        {
            return GetDAOFactory().GetDAO<OriginFactoryDAO, IAbstractGetAllDAO>();
        }

        /// <summary>
        /// Получить DAO(реализующего IAbstractDAO) из DAOFactory
        /// </summary>
        /// <returns>реализация IAbstractDAO</returns>
        public override IAbstractDAO<OriginFactory> GetCRUDDAO()
        {
            return GetDAOFactory().GetDAO<OriginFactoryDAO, IAbstractDAO<OriginFactory>>();
        }

        protected override SortingValue DefaultSortGetAll()
        {
            return new SortingValue("Name", OrderType.Asc);
        }

        protected override IGetItemForCreateStrategyFactory<OriginFactory> GetCreateItemStrategyFactory(ICreateParam param)
        {
            // The strategy gets the current inspector and inspectorate, so new factories are built
            // in the user's context.
            return new OriginFactoryGetItemForCreateStrategyFactory(uow, param, CurrentUserInspector, CurrentUserInspectorate);
        }

        protected override Platform.Core.Data.Infrastructure.ParamQuery.BaseQueryParam SetDefaultValuesBaseQueryParamForGetAll(Platform.Core.Data.Infrastructure.ParamQuery.BaseQueryParam param)
        {
            // Any other query parameter type throws rather than being passed on with no region
            // filters.
            if (!(param is OriginFactoryQueryParam))
                throw new Exception("param не является типом OriginFactoryQueryParam.");
            var originFactoryQueryParam = (OriginFactoryQueryParam)param;

            // Inspectorate code 0 marks the main inspectorate; the flag, the inspectorate id and
            // the centralization option are set before the base defaults run.
            originFactoryQueryParam.IsMain = CurrentUserInspectorate.Code == 0;
            originFactoryQueryParam.inspectorate_Id = CurrentUserInspectorate.Id;

            originFactoryQueryParam.IsCentralizedMarkReference = RegionOptionBLL.GetOptionBoolean(IsCentralizedMarkReferenceOptionId);

            return base.SetDefaultValuesBaseQueryParamForGetAll(originFactoryQueryParam);
        }

        /// <summary>
        /// Функция деактивирует запись.
        /// </summary>
        /// <param name="id">Id записи.</param>
        /// <returns></returns>
        public ResultSave DeactivateItem(long id)
        {
            ResultSave resultSave = new ResultSave();
            try
            {
                // Any exception here, including one from GetById, is caught below and returned as
                // an error in the result instead of being thrown.
                var originFactory = GetById(id);

                // An already inactive record counts as a failure, so a second deactivation returns
                // this message as an error.
                if (!originFactory.IsActive)
                {
                    throw new Exception("Невозможно удалить запись. Вероятно, запись используется другими таблицами.");
                }

                originFactory.IsActive = false;
                // The record is kept and saved as an update with IsActive false, using an empty
                // deserialize parameter and default validation parameters.
                return SaveWithPrepareItem(originFactory, ExecuteType.Update, new Platform.BLL.Param.QueryParamDeserialize(string.Empty), new Platform.BLL.Param.BaseParamValidate());
            }
            catch (Exception e)
            {
                resultSave.SetError(ExceptionHelper.GetFullMessage(e));
                return resultSave;
            }
        }
    }
}
