using System;
using System.Collections.Generic;
using System.Linq;
using IS.DaldeNia.Platform.BLL.CreateItemStrategy;
using IS.DaldeNia.Platform.BLL.CreateItemStrategy.CreateParamTypes.Interface;
using IS.DaldeNia.Platform.BLL.CreateItemStrategy.Strategies;
using IS.DaldeNia.Platform.BLL.GetItemStrategy;
using IS.DaldeNia.Platform.BLL.Infrastructure;
using IS.DaldeNia.Platform.BLL.Interface;
using IS.DaldeNia.Platform.BLL.Param;
using IS.DaldeNia.Platform.Common;
using IS.DaldeNia.Platform.Core.Data;
using IS.DaldeNia.Platform.Core.Data.Enum;
using IS.DaldeNia.Platform.Core.Data.Infrastructure.ParamQuery;
using IS.DaldeNia.Platform.DAL.Common;

namespace IS.DaldeNia.Platform.BLL
{
    /// <summary>
    /// Business logic that also creates, changes and deletes: the item is prepared by the strategy
    /// of its execute type, its rights are checked, it is validated and then saved.
    /// </summary>
    public abstract class AbstractCRUDBLL<T, TQ> : BaseBLL<T, TQ>, IAbstractCRUDBLL<T> where T : class, new() where TQ : BaseQueryParam, new()
    {
        private readonly ItemStrategyFactory<T> itemStrategyFactory;

        protected AbstractCRUDBLL(List<UserRights> userRights, UnitOfWorkBase uow)
            : base(userRights, uow)
        {
            itemStrategyFactory = new ItemStrategyFactory<T>(GetCRUDDAO, uow);
            IsReplaceInspectorate = true;
        }

        protected AbstractCRUDBLL(List<UserRights> userRights, UnitOfWorkBase uow, ICheckRightItem checkRightItem)
            : base(userRights, uow, checkRightItem)
        {
            itemStrategyFactory = new ItemStrategyFactory<T>(GetCRUDDAO, uow);
            IsReplaceInspectorate = true;
        }

        /// <summary>
        /// Saves leave the committing to whoever shares the unit of work.
        /// </summary>
        public bool IsChangeWithoutSave { get; set; }

        public bool IsDeleteWithoutSave { get; set; }

        /// <summary>
        /// A new item of an inspectorate gets the current user's inspectorate.
        /// </summary>
        protected bool IsReplaceInspectorate { get; set; }

        public abstract IAbstractDAO<T> GetCRUDDAO();

        protected override IAbstractGetAllDAO GetAllDAO()
        {
            return GetCRUDDAO() as IAbstractGetAllDAO;
        }

        protected ItemStrategyFactory<T> GetItemStrategyFactory()
        {
            return itemStrategyFactory;
        }

        public override T GetById(long id)
        {
            return GetById(id, ExecuteType.Select);
        }

        /// <summary>
        /// The stored item through the strategy of the execute type; null when there is none.
        /// </summary>
        public T GetById(long id, ExecuteType executeType)
        {
            var item = GetCRUDDAO().GetById(id);
            return item == null ? null : itemStrategyFactory.GetStrategy(executeType).GetItem(item);
        }

        /// <summary>
        /// A new item with the defaults of the create strategy, not yet saved.
        /// </summary>
        public virtual T CreateItem()
        {
            return GetCreateItemStrategyFactory(null).GetItem();
        }

        protected virtual IGetItemForCreateStrategyFactory<T> GetCreateItemStrategyFactory(ICreateParam param)
        {
            return new DefaultCreateStrategyFactory(uow, param, CurrentUserInspector, CurrentUserInspectorate);
        }

        protected virtual PrepareItemResult<T> GetNewItemWithMapping(T jsonItem, ExecuteType executeType, QueryParamDeserialize queryParamDeserialize)
        {
            var item = itemStrategyFactory.GetStrategy(executeType).GetItem(jsonItem);
            if (executeType == ExecuteType.Add && IsReplaceInspectorate && item is InspectorateDomainObject owned)
            {
                owned.Inspectorate_Id = Current.Inspectorate_Id;
            }

            return new PrepareItemResult<T> { Item = item };
        }

        public ResultSave SaveWithPrepareItem(T item, ExecuteType executeType, QueryParamDeserialize queryParamDeserialize, BaseParamValidate baseParamValidate)
        {
            var resultSave = new ResultSave();
            try
            {
                var prepared = PrepareWithRights(item, executeType, queryParamDeserialize, out string error);
                if (error != null)
                {
                    return Fail(resultSave, error);
                }

                var validateResult = IsValidate(prepared.Item, baseParamValidate);
                if (!validateResult.IsValidate || validateResult.Questions.Count > 0)
                {
                    resultSave.Questions = validateResult.Questions;
                    return Fail(resultSave, validateResult.Message ?? string.Join(Environment.NewLine, validateResult.Questions.ConvertAll(x => x.Text)));
                }

                resultSave.Message = string.Join(Environment.NewLine,
                    new[] { prepared.Message, validateResult.Message }.Where(x => !string.IsNullOrEmpty(x)));
                return SaveContext(prepared.Item, resultSave, queryParamDeserialize);
            }
            catch (Exception e)
            {
                return Fail(resultSave, ExceptionHelper.GetFullMessage(e));
            }
        }

        /// <summary>
        /// Adds the item to the unit of work and, unless IsChangeWithoutSave, stores it.
        /// </summary>
        protected virtual ResultSave SaveContext(T item, ResultSave resultSave, QueryParamDeserialize queryParamDeserialize)
        {
            if (uow.Context.Entry(item).State == Microsoft.EntityFrameworkCore.EntityState.Detached)
            {
                GetCRUDDAO().Add(item);
            }

            if (!IsChangeWithoutSave)
            {
                uow.SaveChanges();
            }

            resultSave.IsSaved = true;
            resultSave.Item = item;
            return resultSave;
        }

        /// <summary>
        /// Deletes the stored item after the Delete preparation and the rights check.
        /// </summary>
        public ResultSave DeleteItem(long id, BaseParamValidate baseParamValidate, QueryParamDeserialize queryParamDeserialize)
        {
            var resultSave = new ResultSave();
            try
            {
                var stored = GetCRUDDAO().GetById(id);
                if (stored == null)
                {
                    return Fail(resultSave, "Запись не найдена.");
                }

                var prepared = PrepareWithRights(stored, ExecuteType.Delete, queryParamDeserialize, out string error);
                if (error != null)
                {
                    return Fail(resultSave, error);
                }

                GetCRUDDAO().Delete(prepared.Item);
                if (!IsDeleteWithoutSave)
                {
                    uow.SaveChanges();
                }

                resultSave.IsSaved = true;
                resultSave.Item = prepared.Item;
                return resultSave;
            }
            catch (Exception e)
            {
                return Fail(resultSave, ExceptionHelper.GetFullMessage(e));
            }
        }

        /// <summary>
        /// The item prepared for the execute type; error is the preparation's or the rights item's
        /// refusal, or null. An edit is first judged on the record as it is stored, before the
        /// preparation copies the sent values onto it.
        /// </summary>
        private PrepareItemResult<T> PrepareWithRights(T item, ExecuteType executeType, QueryParamDeserialize queryParamDeserialize, out string error)
        {
            var stored = executeType == ExecuteType.Update ? GetCRUDDAO().GetById(uow.KeyOf(item)) : null;
            if (stored != null && !checkRightItem.CheckInspectorateCRUDRights(CurrentUserInspector, stored, out long? storedInspectorate_Id))
            {
                error = checkRightItem.GetErrorMessage();
                return new PrepareItemResult<T> { Item = stored };
            }

            var prepared = GetNewItemWithMapping(item, executeType, queryParamDeserialize);
            error = !prepared.IsSuccessPrepare ? prepared.ErrorMessage
                : !checkRightItem.CheckInspectorateCRUDRights(CurrentUserInspector, prepared.Item, out long? itemInspectorate_Id) ? checkRightItem.GetErrorMessage()
                : null;
            return prepared;
        }

        /// <summary>
        /// A failed save of a BLL that commits on its own drops the unit of work's unsaved changes.
        /// </summary>
        private ResultSave Fail(ResultSave resultSave, string message)
        {
            if (!IsChangeWithoutSave)
            {
                uow.RejectChanges();
            }

            resultSave.SetError(message);
            return resultSave;
        }

        private class DefaultCreateStrategyFactory : GetItemForCreateStrategyFactory<T>
        {
            public DefaultCreateStrategyFactory(UnitOfWorkBase uow, ICreateParam param, Inspector inspector, Inspectorate inspectorate)
                : base(uow, param, inspector, inspectorate)
            {
            }

            protected override IGetItemForCreateStrategy<T> GetStrategy()
            {
                return new DefaultItemStrategy<T>(uow, param);
            }
        }
    }

    public abstract class AbstractCRUDBLL<T> : AbstractCRUDBLL<T, BaseQueryParam> where T : class, new()
    {
        protected AbstractCRUDBLL(List<UserRights> userRights, UnitOfWorkBase uow)
            : base(userRights, uow)
        {
        }

        protected AbstractCRUDBLL(List<UserRights> userRights, UnitOfWorkBase uow, ICheckRightItem checkRightItem)
            : base(userRights, uow, checkRightItem)
        {
        }
    }
}
