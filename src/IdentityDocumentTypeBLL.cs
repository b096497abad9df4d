/*
 * Read-only access to identity document types. Besides the base list read, it offers lookups by
 * integer code for a full entity or only its name, and a typed GetAll. Each call takes the DAO
 * fresh from the DAO factory.
 */
using System.Collections.Generic;
using IS.DaldeNia.DAL.NSI;
using IS.DaldeNia.Platform.BLL;
using IS.DaldeNia.Platform.BLL.Infrastructure.Enum;
using IS.DaldeNia.Platform.Core.Data;
using IS.DaldeNia.Platform.DAL.Common;
using IS.DaldeNia.Core.Data;

namespace IS.DaldeNia.BLL.NSI
{
    public class IdentityDocumentTypeBLL : BaseBLL<IdentityDocumentType>
    {
        public IdentityDocumentTypeBLL(List<UserRights> userRights, UnitOfWorkBase uow)
            : base(userRights, uow)
        {
        }

        protected override IAbstractGetAllDAO GetAllDAO()
        {
            return GetDAOFactory().GetDAO<IdentityDocumentTypeDAO, IAbstractGetAllDAO>();
        }

        public string GetIdentityDocumentTypeNameByCode(int code)
        {
            // The result is returned directly from the DAO's name lookup for this code.
            return GetDAOFactory().GetDAO<IdentityDocumentTypeDAO, IIdentityDocumentTypeDAO>().GetIdentityDocumentTypeNameByCode(code);
        }

        public IdentityDocumentType GetByCode(int code)
        {
            return GetDAOFactory().GetDAO<IdentityDocumentTypeDAO, IIdentityDocumentTypeDAO>().GetByCode(code);
        }

        /// <summary>
        /// This goes straight to the DAO's typed GetAll rather than through the base GetAllDAO
        /// query path.
        /// </summary>
        public List<IdentityDocumentType> GetAll()
        {
            return GetDAOFactory().GetDAO<IdentityDocumentTypeDAO, IIdentityDocumentTypeDAO>().GetAll();
        }
    }
}
