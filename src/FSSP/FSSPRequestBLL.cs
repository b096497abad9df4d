/*
 * Lists FSSPRequest records for the current user's inspectorate. GetAll reads through
 * FSSPRequestViewNewDAO rather than the entity's own DAO. The inspectorate filter is forced into
 * the query parameters, and the default order puts the latest DateOfRequest first.
 */
using System;
using System.Collections.Generic;
using IS.DaldeNia.BLL.Common.Common;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Core.Data.Consts;
using IS.DaldeNia.Core.Data.Infrastructure.ParamQuery;
using IS.DaldeNia.Core.Data.Infrastructure.ParamQuery.NSI;
using IS.DaldeNia.Core.Data.Infrastructure.ParamQuery.NSI.FSSP;
using IS.DaldeNia.DAL.Common;
using IS.DaldeNia.DAL.Registration;
using IS.DaldeNia.DAL.Stealing;
using IS.DaldeNia.Platform.BLL;
using IS.DaldeNia.Platform.BLL.Infrastructure.Enum;
using IS.DaldeNia.Platform.Core.Data;
using IS.DaldeNia.Platform.Core.Data.Infrastructure.ParamQuery;
using IS.DaldeNia.Platform.DAL.Common;
using IS.DaldeNia.DAL.NSI;

namespace IS.DaldeNia.BLL.NSI.FSSP
{
    public class FSSPRequestBLL : BaseBLL<FSSPRequest, FSSPRequestQueryParam>
    {
        public FSSPRequestBLL(List<UserRights> userRights, UnitOfWorkBase uow)
            : base(userRights, uow)
        {

        }

        protected override IAbstractGetAllDAO GetAllDAO()
        {
            // Listing queries go to this DAO, and the override applies to every GetAll call of
            // this BLL.
            return GetDAOFactory().GetDAO<FSSPRequestViewNewDAO, IAbstractGetAllDAO>();
        }

        protected override BaseQueryParam SetDefaultValuesBaseQueryParamForGetAll(BaseQueryParam param)
        {
            // Overwrites any inspectorate_Id already in param, so a caller cannot list another
            // inspectorate's requests through this path. Base defaults are applied afterwards.
            param.inspectorate_Id = this.CurrentUserInspectorate.Id;

            return base.SetDefaultValuesBaseQueryParamForGetAll(param);
        }

        protected override SortingValue DefaultSortGetAll()
        {
            // Used when no sort is given: descending by DateOfRequest, newest requests first.
            return new SortingValue("DateOfRequest", OrderType.Desc);
        }
    }
}
