/*
 * Provides create, read, update and delete for QRCode records: single records go through
 * QRCodeDAO, while lists come from a separate view DAO, sorted by Code and scoped to the current
 * user's inspectorate.
 */
using System.Collections.Generic;

using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Platform.BLL;
using IS.DaldeNia.Platform.DAL.Common;
using IS.DaldeNia.Platform.BLL.Infrastructure.Enum;
using IS.DaldeNia.Platform.Core.Data;
using IS.DaldeNia.Platform.Core.Data.Infrastructure.ParamQuery;

using IS.DaldeNia.DAL.NSI;


namespace IS.DaldeNia.BLL.NSI
{
	public class QRCodeBLL : AbstractCRUDBLL<QRCode>
	{
		public QRCodeBLL(List<UserRights> userRights, UnitOfWorkBase uow) : base(userRights, uow) {}

		public override IAbstractDAO<QRCode> GetCRUDDAO()
		{
			return GetDAOFactory().GetDAO<QRCodeDAO, IAbstractDAO<QRCode>>();
		}

		protected override SortingValue DefaultSortGetAll()
		{
			return new SortingValue("Code", OrderType.Asc);
		}

		protected override IAbstractGetAllDAO GetAllDAO()
		{
			// Lists are read from the view DAO, not from the DAO used for edits.
			return GetDAOFactory().GetDAO<QRCodeViewDAO, IAbstractGetAllDAO>();
		}

		protected override BaseQueryParam SetDefaultValuesBaseQueryParamForGetAll(BaseQueryParam param)
		{
			base.SetDefaultValuesBaseQueryParamForGetAll(param);

			// Set after the base defaults, so it replaces whatever inspectorate the base or the
			// caller put in the parameter.
			param.inspectorate_Id = CurrentUserInspectorate.Id;
			return param;
		}
	}
}
