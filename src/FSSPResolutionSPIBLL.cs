using IS.DaldeNia.DAL.Common;
using IS.DaldeNia.DAL.NSI;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Core.Data.Infrastructure.ParamQuery.NSI.FSSPService;
using IS.DaldeNia.Platform.BLL;
using IS.DaldeNia.Platform.BLL.Infrastructure.Enum;
using IS.DaldeNia.Platform.Core.Data;
using IS.DaldeNia.Platform.DAL.Common;
using System.Collections.Generic;

namespace IS.DaldeNia.BLL.NSI
{
    /// <summary>
    /// BLL для работы с таблицей "Решения ФССП в отношении СПИ"
    /// </summary>
    public class FSSPResolutionSPIBLL : AbstractCRUDBLL<FSSPResolutionSPI, FSSPResolutionSPIQueryParam>
    {
        /// <summary>
        /// No right validator is passed here, unlike the abbreviation and district tables, so the
        /// base class default check applies.
        /// </summary>
        public FSSPResolutionSPIBLL(List<UserRights> userRights, UnitOfWorkBase uow)
            : base(userRights, uow)
        {
            
        }

        /// <summary>
        /// Получить данные таблицы "Решения ФССП в отношении СПИ"
        /// </summary>
        /// <returns>Сущность "Решения ФССП в отношении СПИ"</returns>
        protected override IAbstractGetAllDAO GetAllDAO()
        {
            // The list and CRUD operations use the same FSSPResolutionSPIDAO.
            return GetDAOFactory().GetDAO<FSSPResolutionSPIDAO, IAbstractGetAllDAO>();
        }

        /// <summary>
        /// Получить DAO с оперативным функционалом (добавление, изменение, удаление) таблицы "Решения ФССП в отношении СПИ"
        /// </summary>
        /// <returns>Сущность для работы с таблицей "Решения ФССП в отношении СПИ"</returns>
        public override IAbstractDAO<FSSPResolutionSPI> GetCRUDDAO()
        {
            return GetDAOFactory().GetDAO<FSSPResolutionSPIDAO, IAbstractDAO<FSSPResolutionSPI>>();
        }

        protected override SortingValue DefaultSortGetAll()
        {
            // The sort column is given by its storage name "id_spi", not a property name. Rows
            // come in descending order, so the highest id is first.
            return new SortingValue("id_spi", OrderType.Desc);
        }
    }
}
