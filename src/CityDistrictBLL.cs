using System.Collections.Generic;
using IS.DaldeNia.DAL.NSI;
using IS.DaldeNia.Platform.BLL;
using IS.DaldeNia.Platform.BLL.Infrastructure.Enum;
using IS.DaldeNia.Platform.BLL.Validate;
using IS.DaldeNia.Platform.Core.Data;
using IS.DaldeNia.Platform.DAL.Common;
using IS.DaldeNia.Core.Data;

namespace IS.DaldeNia.BLL.NSI
{
	/// <summary>
	/// BLL для работы с таблицей "Районы городов"
	/// </summary>
    public class CityDistrictBLL : AbstractCRUDBLL<CityDistrict>
    {
        /// <summary>
        /// Changes to city districts are limited to the main inspectorate by
        /// OnlyMainInspectorateValidateRightItem.
        /// </summary>
        public CityDistrictBLL(List<UserRights> userRights, UnitOfWorkBase uow)
            : base(userRights, uow, new OnlyMainInspectorateValidateRightItem())
        {
            
        }
        /// <summary>
        /// Получить данные таблицы "Районы городов"
        /// </summary>
        /// <returns>Сущность "Районы городов"</returns>
        protected override IAbstractGetAllDAO GetAllDAO()
        {
            return GetDAOFactory().GetDAO<CityDistrictDAO, IAbstractGetAllDAO>();
        }

        /// <summary>
        /// Получить DAO с оперативным функционалом (добавление, изменение, удаление) таблицы "Районы городов"
        /// </summary>
        /// <returns>Сущность для работы с таблицей "Районы городов"</returns>
        public override IAbstractDAO<CityDistrict> GetCRUDDAO()
        {
            // The same CityDistrictDAO serves the list and the add, edit and delete operations.
            return GetDAOFactory().GetDAO<CityDistrictDAO, IAbstractDAO<CityDistrict>>();
        }
        protected override SortingValue DefaultSortGetAll()
        {
            // Districts are listed alphabetically by Name unless the caller sorts otherwise.
            return new SortingValue("Name");
        }
        
    }
}
