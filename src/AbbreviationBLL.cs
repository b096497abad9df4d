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
    /// BLL для работы с таблицей "Сокращения Регистратуры"
    /// </summary>
    public class AbbreviationBLL : AbstractCRUDBLL<Abbreviation>
    {
        /// <summary>
        /// Only the main inspectorate passes the rights check for changes to this table, through
        /// OnlyMainInspectorateValidateRightItem.
        /// </summary>
        public AbbreviationBLL(List<UserRights> userRights, UnitOfWorkBase uow)
            : base(userRights, uow, new OnlyMainInspectorateValidateRightItem())
        {
            
        }
        /// <summary>
        /// Получить данные таблицы "Сокращения Регистратуры"
        /// </summary>
        /// <returns>Сущность "Сокращения Регистратуры"</returns>
        protected override IAbstractGetAllDAO GetAllDAO()
        {
            // Reads and writes go through the same AbbreviationDAO, so list results match what the
            // CRUD operations change.
            return GetDAOFactory().GetDAO<AbbreviationDAO, IAbstractGetAllDAO>();
        }

        /// <summary>
        /// Получить DAO с оперативным функционалом (добавление, изменение, удаление) таблицы "Сокращения Регистратуры"
        /// </summary>
        /// <returns>Сущность для работы с таблицей "Сокращения Регистратуры"</returns>
        public override IAbstractDAO<Abbreviation> GetCRUDDAO()
        {
            return GetDAOFactory().GetDAO<AbbreviationDAO, IAbstractDAO<Abbreviation>>();
        }
        /// <summary>
        /// Default list order is by Id, which keeps rows in insertion order unless the caller asks
        /// for another sort.
        /// </summary>
        protected override SortingValue DefaultSortGetAll()
        {
            return new SortingValue("Id");
        }
        
    }
}
