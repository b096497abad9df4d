/*
 * Stores an imported quadcopter file together with the cars recognised in it. When a new file is
 * mapped, each car is saved through a QuadcopterCarBLL that shares this unit of work. After the
 * file's own save, each car's photo is loaded from its path and attached to that car. Lists show
 * the newest import first.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Platform.BLL;
using IS.DaldeNia.Platform.BLL.Common;
using IS.DaldeNia.Platform.BLL.Infrastructure;
using IS.DaldeNia.Platform.BLL.Infrastructure.Enum;
using IS.DaldeNia.Platform.BLL.Interface;
using IS.DaldeNia.Platform.BLL.Param;
using IS.DaldeNia.Platform.BLL.PhotocopyBLL;
using IS.DaldeNia.Platform.Core.Data;
using IS.DaldeNia.Platform.Core.Data.Enum;
using IS.DaldeNia.Platform.Core.Data.Infrastructure.ParamQuery;
using IS.DaldeNia.Platform.DAL.Common;
using IS.DaldeNia.DAL.Common;
using IS.DaldeNia.DAL.NSI;
using IS.DaldeNia.DAL.NSI.Interface;

namespace IS.DaldeNia.BLL.NSI
{
	public class QuadcopterFileBLL : AbstractCRUDBLL<QuadcopterFile>
	{
		protected IPhotocopyBLL photocopyBLL;
		protected IPhotocopyBLL PhotocopyBLL
		{
			get
			{
				if (photocopyBLL == null)
				{
					// Built lazily with the same rights and unit of work as this object.
					photocopyBLL = new IS.DaldeNia.Platform.BLL.PhotocopyBLL.PhotocopyBLL(_userRights, uow, GetDAO<OptionDAO, IPlatformOptionDAO>());
				}

				return photocopyBLL;
			}
		}

		protected IQuadcopterFileDAO quadcopterFileDAO;
		protected IQuadcopterFileDAO QuadcopterFileDAO
		{
			get
			{
				if (quadcopterFileDAO == null)
				{
					quadcopterFileDAO = GetDAOFactory().GetDAO<QuadcopterFileDAO>();
				}

				return quadcopterFileDAO;
			}
		}

		protected QuadcopterCarBLL quadcopterCarBLL;
		protected QuadcopterCarBLL QuadcopterCarBLL
		{
			get
			{
				if (quadcopterCarBLL == null)
				{
					// Shares rights and unit of work with this object. IsChangeWithoutSave is set
					// once at creation, so every car save through this instance carries that
					// setting.
					quadcopterCarBLL = new QuadcopterCarBLL(_userRights, uow);
					quadcopterCarBLL.IsChangeWithoutSave = true;
				}

				return quadcopterCarBLL;
			}
		}

		public QuadcopterFileBLL(List<UserRights> userRights, UnitOfWorkBase uow)
			: base(userRights, uow)
		{
		}

		public override IAbstractDAO<QuadcopterFile> GetCRUDDAO()
		{
			return QuadcopterFileDAO;
		}

		protected override IAbstractGetAllDAO GetAllDAO()
		{
			return QuadcopterFileDAO;
		}

		protected override SortingValue DefaultSortGetAll()
		{
			return new SortingValue("ImportDate", OrderType.Desc);
		}

		public override ValidateResult IsValidate(QuadcopterFile item, BaseParamValidate baseParamValidate)
		{
			ValidateResult result = base.IsValidate(item, baseParamValidate);

			// QuadcopterCar must be non-null; an empty collection only adds a warning.
			if (item.QuadcopterCar.Count == 0)
			{
				result.AddWarning("Файл не содержит распознанных ГРЗ.", MessageType.Warning);
			}

			return result;
		}

		/// <summary>
		/// Each incoming car gets the new file as parent and is saved as an Add. Failures become
		/// errors on the file, and messages from successful saves are passed on. Only saved cars
		/// stay on the file.
		/// </summary>
		protected override PrepareItemResult<QuadcopterFile> GetNewItemWithMapping(QuadcopterFile jsonItem,
			ExecuteType executeType, QueryParamDeserialize queryParamDeserialize)
		{
			PrepareItemResult<QuadcopterFile> prepareItemResult = base.GetNewItemWithMapping(jsonItem, executeType, queryParamDeserialize);
			List<QuadcopterCar> savedCars = new List<QuadcopterCar>();
			// The loop runs over this copy rather than the incoming collection, so it is
			// unaffected by changes to that collection during the car saves.
			List<QuadcopterCar> carsList = new List<QuadcopterCar>();

			jsonItem.QuadcopterCar.ToList().ForEach(x =>
			{
				carsList.Add(x);
			});

			foreach (var quadcopterCar in carsList)
			{
				// Each car points at the mapped file, not the incoming one, so the saved car is
				// tied to the entity being stored.
				quadcopterCar.QuadcopterFile = prepareItemResult.Item;

				// Each car is saved as a new item with empty query parameters and default
				// validation settings.
				var saved = QuadcopterCarBLL.SaveWithPrepareItem(quadcopterCar, ExecuteType.Add, new QueryParamDeserialize(""), new BaseParamValidate());
				if (!saved.IsSaved)
				{
					prepareItemResult.AddError(saved.Message);
				}
				else
				{
					if (!string.IsNullOrWhiteSpace(saved.Message))
					{
						prepareItemResult.AddMessage(saved.Message);
					}
					savedCars.Add(saved.Item as QuadcopterCar);
				}
			}

			prepareItemResult.Item.QuadcopterCar = savedCars;

			return prepareItemResult;
		}

		protected override ResultSave SaveContext(QuadcopterFile item, ResultSave resultSave, QueryParamDeserialize queryParamDeserialize)
		{
			List<string> messages = new List<string>();
			// The base save runs first; the loop then attaches images to each car by its Id.
			resultSave = base.SaveContext(item, resultSave, queryParamDeserialize);

			foreach (var carItem in item.QuadcopterCar)
			{
				string message = string.Empty;
				// Each car gives at most one photo message. Duplicates are dropped before they are
				// added to the save message.
				var photocopy = PhotocopyBLL.GetPhotocopyFromPath(carItem.UrlPhotocopy, typeof(QuadcopterCar).Name, ref message);
				// When no photo is found nothing is stored, but any message from the lookup is
				// still collected.
				if (photocopy != null)
				{
					PhotocopyBLL.SaveImages(new List<Photocopy>() {photocopy}, carItem.Id, typeof(QuadcopterCar).Name);
				}

				if (!string.IsNullOrWhiteSpace(message))
				{
					messages.Add(message);
				}
			}

			// Messages are appended directly after the existing text, with no separator before the
			// first one.
			resultSave.Message += String.Join(Environment.NewLine, messages.Distinct().ToArray());

			return resultSave;
		}
	}
}
