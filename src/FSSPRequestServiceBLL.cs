using IS.DaldeNia.DAL.Common;
using IS.DaldeNia.DAL.NSI;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Platform.BLL;
using IS.DaldeNia.Platform.BLL.Infrastructure.Enum;
using IS.DaldeNia.Platform.Core.Data;
using IS.DaldeNia.Platform.Core.Data.Infrastructure.ParamQuery;
using IS.DaldeNia.Platform.DAL.Common;
using System.Collections.Generic;

namespace IS.DaldeNia.BLL.NSI
{
    /// <summary>
    /// Handles service request records for the FSSP. Writes go through FSSPRequestServiceDAO, while
    /// list reads come from a separate view DAO. Lists default to the newest operation first.
    /// </summary>
    public class FSSPRequestServiceBLL : AbstractCRUDBLL<FSSPRequestService, RegisterQueryParam>
    {
        public FSSPRequestServiceBLL(List<UserRights> userRights, UnitOfWorkBase uow) : base(userRights, uow)
        {
        }

        public override IAbstractDAO<FSSPRequestService> GetCRUDDAO()
        {
            // This DAO serves add, update and delete operations, unlike GetAllDAO below.
            return GetDAOFactory().GetDAO<FSSPRequestServiceDAO, IAbstractDAO<FSSPRequestService>>();
        }

        protected override SortingValue DefaultSortGetAll()
        {
            // The sort is descending, so the latest OperationDate comes first.
            return new SortingValue("OperationDate", OrderType.Desc);
        }

        protected override IAbstractGetAllDAO GetAllDAO()
        {
            // List queries read from the web view DAO rather than the table DAO used for changes.
            return GetDAOFactory().GetDAO<FSSPRequestServiceViewWebDAO, IAbstractGetAllDAO>();
        }
    }
}
