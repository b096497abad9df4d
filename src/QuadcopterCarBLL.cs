/*
 * Handles cars recognised from quadcopter files. It checks the recognised plate (number, series,
 * region) and links each car to a registration operation found by that plate on a date. It also
 * offers lookups for car views, thefts and persons. The DAOs are created lazily and cached per
 * instance. FindCarOperationByGrzOnDate is the shared search step: GetNewItemWithMapping runs it
 * on the file's video date during an add, and ChangeAndRefreshFind runs it after a manual plate
 * edit.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using IS.DaldeNia.Core.Data;

using IS.DaldeNia.Core.Data.DTO.NSI;
using IS.DaldeNia.Core.Data.Infrastructure.ParamQuery.NSI;
using IS.DaldeNia.Platform.BLL;
using IS.DaldeNia.Platform.BLL.Common;
using IS.DaldeNia.Platform.BLL.Infrastructure;
using IS.DaldeNia.Platform.BLL.Infrastructure.Enum;
using IS.DaldeNia.Platform.BLL.Interface;
using IS.DaldeNia.Platform.BLL.Param;
using IS.DaldeNia.Platform.BLL.Validate;
using IS.DaldeNia.Platform.Common;
using IS.DaldeNia.Platform.Core.Data;
using IS.DaldeNia.Platform.Core.Data.Enum;
using IS.DaldeNia.Platform.Core.Data.Infrastructure.ParamQuery;
using IS.DaldeNia.Platform.DAL.Common;

using IS.DaldeNia.DAL.NSI;
using IS.DaldeNia.DAL.Registration;
using IS.DaldeNia.DAL.Common;
using IS.DaldeNia.DAL.Stealing;
using IS.DaldeNia.DAL.Stealing.Infrastructure;
using IS.DaldeNia.DAL.NSI.Interface;
using IS.DaldeNia.DAL.Registration.Interface;
using IS.DaldeNia.DAL.Stealing.Interface;
using IS.DaldeNia.BLL.NSI.Validate;

namespace IS.DaldeNia.BLL.NSI
{
	public class QuadcopterCarBLL : AbstractCRUDBLL<QuadcopterCar>
	{
		public QuadcopterCarBLL(List<UserRights> userRights, UnitOfWorkBase uow) : base(userRights, uow, new QuadcopterCarRightItem())	{}

		#region Accessors

		/// <summary>
		/// Created from the DAO factory on first access and reused afterwards; it serves both the
		/// CRUD and the list operations.
		/// </summary>
		protected IQuadcopterCarDAO quadcopterCarDAO;
		protected IQuadcopterCarDAO QuadcopterCarDAO
		{
			get
			{
				if (quadcopterCarDAO == null)
				{
					quadcopterCarDAO = GetDAOFactory().GetDAO<QuadcopterCarDAO, IQuadcopterCarDAO>();
				}

				return quadcopterCarDAO;
			}
		}

		protected ICarViewDAO carViewDAO;
		protected ICarViewDAO CarViewDAO
		{
			get
			{
				if (carViewDAO == null)
				{
					carViewDAO = GetDAOFactory().GetDAO<CarViewDAO, ICarViewDAO>();
				}

				return carViewDAO;
			}
		}

		protected IAbstractDAO<CarOperation> carOperationDAO;
		protected IAbstractDAO<CarOperation> CarOperationDAO
		{
			get
			{
				if (carOperationDAO == null)
				{
					carOperationDAO = GetDAOFactory().GetDAO<CarOperationDAO, IAbstractDAO<CarOperation>>();
				}

				return carOperationDAO;
			}
		}

		protected IStealingDAO stealingDAO;
		protected IStealingDAO StealingDAO
		{
			get
			{
				if (stealingDAO == null)
				{
					stealingDAO = GetDAOFactory().GetDAO<StealingDAO, IStealingDAO>();
				}

				return stealingDAO;
			}
		}

		protected IPlatformOptionDAO optionDao;
		protected IPlatformOptionDAO OptionDAO
		{
			get
			{
				if (optionDao == null)
				{
					optionDao = GetDAOFactory().GetDAO<OptionDAO, IPlatformOptionDAO>();
				}

				return optionDao;
			}
		}

		#endregion
		
		public override IAbstractDAO<QuadcopterCar> GetCRUDDAO()
		{
			return QuadcopterCarDAO;	
		}

		protected override IAbstractGetAllDAO GetAllDAO()
		{
			return QuadcopterCarDAO;
		}

		public CarView GetCarViewByQuadcopterCarId(long? id, DateTime date)
		{
			// A null id yields an empty CarView instead of null.
			if (id.HasValue)
			{
				return CarViewDAO.GetByIdAndDate(id.Value, date);
			}

			return new CarView();
		}

		protected override SortingValue DefaultSortGetAll()
		{
			return new SortingValue("CarOperation_Id", OrderType.Desc);
		}

		public Stealing GetStealingByCarView(CarView carView, DateTime date)
		{
			Stealing stealing = null;

			if (carView != null)
			{
				List<StealingCarInfo> stealingList = StealingDAO.GetStealingByCarView(carView, true);

				if (stealingList.Count > 0)
				{
					// Takes the latest theft on or before the date across all returned records.
					// With thefts on the 1st, 10th and 20th and a date of the 15th, the 20th is
					// filtered out and the 10th is last after the ascending sort.
					stealing = stealingList.SelectMany(x => x.StealingList).
						Where(x => x.DateStealing <= date).OrderBy(x => x.DateStealing).LastOrDefault();
				}
			}

			// A null car view, no match, or only thefts after the date all give an empty Stealing
			// rather than null.
			if (stealing == null)
			{
				stealing = new Stealing();
			}

			return stealing;
		}

		public PersonView GetPersonView(long id)
		{
			return GetDAOFactory().GetDAO<PersonViewDAO, IAbstractDAO<PersonView>>().GetById(id);
		}

		public override ValidateResult IsValidate(QuadcopterCar item, BaseParamValidate baseParamValidate)
		{
			ValidateResult validateResult = base.IsValidate(item, baseParamValidate);
			if (string.IsNullOrWhiteSpace(item.FullGRZText))
			{
				// The message names the XML file by swapping ".jpg" for ".xml" in UrlPhotocopy, so
				// UrlPhotocopy must be set whenever the plate text is blank.
				validateResult.AddWarning(String.Format("Файл '{0}' не содержит ГРЗ.", item.UrlPhotocopy.Replace(".jpg",".xml")), MessageType.Warning);
			}
			else
			{
				// Number, region and series are checked separately, so one plate can produce up to
				// three warnings. For the series, a Latin-letter warning replaces the
				// missing-series one.
				if(!item.NumberGRZ.HasValue)
				{
					validateResult.AddWarning(String.Format("В ГРЗ '{0}' не распознался номер.", item.FullGRZText), MessageType.Warning);
				}

				if (!item.RegionNumberGRZ.HasValue)
				{
					validateResult.AddWarning(String.Format("В ГРЗ '{0}' не распознался код региона.", item.FullGRZText), MessageType.Warning);
				}

				if (string.IsNullOrWhiteSpace(item.SeriaGRZ))
				{
					validateResult.AddWarning(String.Format("В ГРЗ '{0}' не распозналась серия.", item.FullGRZText), MessageType.Warning);
				}
				else if (item.SeriaGRZ.HasLatinSymbol())
				{
					validateResult.AddWarning(String.Format("В ГРЗ '{0}' серия содержит латинские символы, поиск по ГРЗ невозможен.", item.FullGRZText), MessageType.Warning);
				}
			}
			return validateResult;
		}

		/// <summary> Поиск операции на дату
		/// </summary>
		/// <param name="car"></param>
		/// <param name="date"></param>
		public void FindCarOperationByGrzOnDate(QuadcopterCar car, DateTime? date)
		{
			// Without an explicit date the car's DistinctionDate is used; if both are null,
			// nothing changes.
			if (!date.HasValue)
			{
				date = car.DistinctionDate;
			}

			if (date.HasValue)
			{
				if (car.RegionNumberGRZ.HasValue)
				{
					// The search needs a date, region, number and non-blank series together; a
					// partial plate leaves the current link as it is.
					if (car.NumberGRZ.HasValue && !string.IsNullOrWhiteSpace(car.SeriaGRZ))
					{
						var carView = CarViewDAO.GetCarViewByGrzAndDate(date.Value, car.SeriaGRZ, car.NumberGRZ.Value,
							car.RegionNumberGRZ.Value);

						if (carView != null)
						{
							// The car view's Id is used as the operation Id, so the same value
							// sets the foreign key and loads the CarOperation entity.
							car.CarOperation_Id = carView.Id;
							car.CarOperation = CarOperationDAO.GetById(carView.Id);
						}
						else
						{
							// No match clears any earlier link, so the car does not keep an
							// operation found for another plate.
							car.CarOperation_Id = null;
							car.CarOperation = null;
						}
						// A car with Id 0 is not saved here; its save is left to the caller.
						if (car.Id != 0)
						{
							uow.SaveChanges();
						}
					}
				}
			}
		}

		/// <summary> Изменение и поиск опперации
		/// </summary>
		/// <param name="carDTO"></param>
		public void ChangeAndRefreshFind(QuadcopterCarDTO carDTO, DateTime? date)
		{
			QuadcopterCar car = QuadcopterCarDAO.GetById(carDTO.Id);

            if (!(car.NumberGRZ == carDTO.NumberGRZ && car.RegionNumberGRZ == carDTO.RegionNumberGRZ &&
				string.Equals(car.SeriaGRZ, carDTO.SeriaGRZ)))
            {
                car.NumberGRZ = carDTO.NumberGRZ;
                car.SeriaGRZ = carDTO.SeriaGRZ;
                car.RegionNumberGRZ = carDTO.RegionNumberGRZ;
				// Number 123, series "AB" and region 77 give "123AB77"; a null part formats as
				// empty text.
				car.FullGRZText = string.Format("{0}{1}{2}", car.NumberGRZ, car.SeriaGRZ, car.RegionNumberGRZ);
				// The old plate's operation no longer applies; the search below finds the new one
				// when the plate is complete and a date is known.
				car.CarOperation_Id = null;
				car.CarOperation = null;
			}

			// делаем поиск 
			FindCarOperationByGrzOnDate(car, date);
			// Saved even when the plate was unchanged. The search may already have saved, because
			// a loaded car has an Id.
			uow.SaveChanges();
		}

		/// <summary> Изменяем архив
		/// </summary>
		/// <param name="carId"></param>
		public void ChangeArchive(long carId)
		{
			QuadcopterCar item = QuadcopterCarDAO.GetById(carId);

			// Only true counts as archived: false and null both switch to true, and true switches
			// to null rather than false.
			if (item.Archive == true)
			{
				item.Archive = null;
			}
			else
			{
				item.Archive = true;
			}

			uow.SaveChanges();
		}

		protected override PrepareItemResult<QuadcopterCar> GetNewItemWithMapping(QuadcopterCar jsonItem,
			ExecuteType executeType, QueryParamDeserialize queryParamDeserialize)
		{
			PrepareItemResult<QuadcopterCar> result = base.GetNewItemWithMapping(jsonItem, executeType, queryParamDeserialize);
			// The file reference is carried over so its VideoDate is available for the search;
			// QuadcopterFile must therefore be non-null here.
			result.Item.QuadcopterFile = jsonItem.QuadcopterFile;

			FindCarOperationByGrzOnDate(result.Item, result.Item.QuadcopterFile.VideoDate);

			return result;
		}
	}
}
