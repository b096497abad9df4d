/*
 * Provides CRUD and lists for rural settlements through RuralSettlementDAO, sorted by name, with
 * edits checked by OnlyMainInspectorateValidateRightItem.
 */
using System.Collections.Generic;

using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Platform.BLL;
using IS.DaldeNia.Platform.BLL.Infrastructure.Enum;
using IS.DaldeNia.Platform.BLL.Interface;
using IS.DaldeNia.Platform.BLL.Validate;
using IS.DaldeNia.Platform.Core.Data;
using IS.DaldeNia.Platform.DAL.Common;
using IS.DaldeNia.DAL.NSI;

namespace IS.DaldeNia.BLL.NSI
{
	public class RuralSettlementBLL : AbstractCRUDBLL<RuralSettlement>
	{
		public RuralSettlementBLL(List<UserRights> userRights, UnitOfWorkBase uow) : base(
			userRights,
			uow,
			new OnlyMainInspectorateValidateRightItem()
			)
		{
		}

		protected override IAbstractGetAllDAO GetAllDAO()
		{
			// Both DAO methods fetch the same DAO type from the factory on every call, cast to the
			// interface each one needs.
			return GetDAOFactory().GetDAO<RuralSettlementDAO, IAbstractGetAllDAO>();
		}

		public override IAbstractDAO<RuralSettlement> GetCRUDDAO()
		{
			return GetDAOFactory().GetDAO<RuralSettlementDAO, IAbstractDAO<RuralSettlement>>();
		}

		protected override SortingValue DefaultSortGetAll()
		{
			return new SortingValue("Name", OrderType.Asc);
		}
	}
}
