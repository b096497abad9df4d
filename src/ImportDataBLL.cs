/*
 * Creates and reads import records: a new record is stamped with the current time, the current
 * inspector, a fresh GUID and the New status, and the caller's type can then be set on it. Reads
 * go through a DAO taken from the DAO factory on first use and reused after that.
 */
using IS.DaldeNia.BLL.NSI.ParamCreate;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Core.Data.Infrastructure.ParamQuery;
using IS.DaldeNia.DAL.NSI;
using IS.DaldeNia.Platform.BLL;
using IS.DaldeNia.Platform.BLL.Interface;
using IS.DaldeNia.Platform.Core.Data;
using IS.DaldeNia.Platform.Core.Data.Enum;
using IS.DaldeNia.Platform.DAL.Common;
using System.Collections.Generic;

namespace IS.DaldeNia.BLL.NSI
{
    /// <summary>
    /// БЛЛ интерфейса загрузки.
    /// </summary>
    public class ImportDataBLL : AbstractCRUDBLL<ImportData>, IImportDataBLL<ImportData>
    {
        /// <summary>
        /// Backing field for the cached DAO; it stays null until ImportDataDAO is first read.
        /// </summary>
        protected IAbstractDAO<ImportData> importDataDAO;

        protected virtual IAbstractDAO<ImportData> ImportDataDAO
        {
            get
            {
                // The DAO is fetched once per BLL instance, and later calls reuse it.
                if (importDataDAO == null)
                {
                    importDataDAO = GetCRUDDAO();
                }
                return importDataDAO;
            }
        }

        public override IAbstractDAO<ImportData> GetCRUDDAO()
        {
            return GetDAOFactory().GetDAO<ImportDataDAO, IAbstractDAO<ImportData>>();
        }

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="userRights"></param>
        /// <param name="uow"></param>
        public ImportDataBLL(List<UserRights> userRights, UnitOfWorkBase uow)
            : base(userRights, uow) { }

        public override ImportData CreateItem()
        {
            // Each call gets a new IdImportForUser GUID, so two created items never share this
            // identifier.
            return new ImportData()
            {
                CreateDate = System.DateTime.Now,
                LastCheckDate = System.DateTime.Now,
                Inspector = Current.Inspector,
                Inspector_Id = Current.Inspector_Id,
                IdImportForUser = System.Guid.NewGuid(),
                Status = (byte)ImportStatus.New,
            };
        }

        public ImportData CreateItem(ImportDataParamCreate importDataParamCreate)
        {
            // The defaults from CreateItem are kept, and only Type is taken from the parameter
            // object.
            var importData = CreateItem();
            importData.Type = importDataParamCreate.Type;
            return importData;
        }

        /// <summary>
        /// Метод для получения данных об импорте из таблицы импорта.
        /// </summary>
        /// <param name="id">Id экземпляра класса.</param>
        /// <returns>Данные об импорте.</returns>
        public ImportData GetImportData(long id)
        {
            // Reads go through the cached DAO, so GetCRUDDAO runs at most once however often this
            // is called.
            return ImportDataDAO.GetById(id);
        }
    }
}
