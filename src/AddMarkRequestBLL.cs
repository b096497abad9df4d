/*
 * Holds no data access of its own; its one static helper narrows a list of add-mark request views
 * by inspectorate.
 */
using System.Collections.Generic;
using System.Linq;
using IS.DaldeNia.DAL.NSI;
using IS.DaldeNia.Platform.BLL;
using IS.DaldeNia.Platform.BLL.Infrastructure.Enum;
using IS.DaldeNia.Platform.Core.Data;
using IS.DaldeNia.Platform.Core.Data.Infrastructure.ParamQuery;
using IS.DaldeNia.Platform.DAL.Common;
using IS.DaldeNia.Core.Data;

namespace IS.DaldeNia.BLL.NSI
{
    public class AddMarkRequestBLL : BaseBLL<AddMarkRequest>
    {
        public AddMarkRequestBLL(List<UserRights> userRights, UnitOfWorkBase uow) : base(userRights, uow)
        {
        }

        public static List<AddMarkRequestView> GetAddMarkRequestView(bool isMain, List<AddMarkRequestView> addMarkRequestViewList, long inspectorate)
        {
            // When isMain is true, the same list instance is returned unfiltered; otherwise a new
            // list is built. For example, with inspectorate 5 and requests from 5, 7 and 5, two
            // items are kept.
            return isMain ? addMarkRequestViewList : addMarkRequestViewList.Where(x => x.RequestInspectorate == inspectorate).ToList();
        }
    }
}
