using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using IS.DaldeNia.BLL.Common.Interfaces;
using IS.DaldeNia.Platform.BLL.Common;
using IS.DaldeNia.Platform.BLL.Infrastructure.Enum;
using IS.DaldeNia.Platform.BLL.Interface;
using IS.DaldeNia.Platform.BLL.Param;
using IS.DaldeNia.Platform.BLL.Validate;
using IS.DaldeNia.Platform.Core.Data;
using IS.DaldeNia.Platform.Core.Data.Infrastructure.ParamQuery;
using IS.DaldeNia.Platform.DAL.Common;

namespace IS.DaldeNia.Platform.BLL
{
    /// <summary>
    /// Business logic over one entity type: reading, lists and validation, on the caller's unit of
    /// work and with the signed-in user's rights.
    /// </summary>
    public class BaseBLL<T, TQ> : IBaseBLL<T, TQ> where T : class, new() where TQ : BaseQueryParam, new()
    {
        protected List<UserRights> _userRights;
        protected UnitOfWorkBase uow;
        protected ICheckRightItem checkRightItem;
        private readonly DAOFactory daoFactory;

        /// <summary>
        /// Rights are checked by BaseValidateRightItem.
        /// </summary>
        protected BaseBLL(List<UserRights> userRights, UnitOfWorkBase uow)
            : this(userRights, uow, new BaseValidateRightItem())
        {
        }

        protected BaseBLL(List<UserRights> userRights, UnitOfWorkBase uow, ICheckRightItem checkRightItem)
        {
            _userRights = userRights;
            this.uow = uow;
            this.checkRightItem = checkRightItem;
            daoFactory = new DAOFactory(uow);
        }

        protected DAOFactory GetDAOFactory()
        {
            return daoFactory;
        }

        protected TDao GetDAO<TDao>() where TDao : AbstractDAO
        {
            return daoFactory.GetDAO<TDao>();
        }

        protected TInterface GetDAO<TDao, TInterface>() where TDao : TInterface
        {
            return daoFactory.GetDAO<TDao, TInterface>();
        }

        /// <summary>
        /// The DAO that lists; by default the plain DAO of T.
        /// </summary>
        protected virtual IAbstractGetAllDAO GetAllDAO()
        {
            return GetDAO<AbstractDAO<T>>();
        }

        protected virtual SortingValue DefaultSortGetAll()
        {
            return new SortingValue("Id");
        }

        /// <summary>
        /// Completes the list parameters; a page is 1-based and starts at 1.
        /// </summary>
        protected virtual BaseQueryParam SetDefaultValuesBaseQueryParamForGetAll(BaseQueryParam param)
        {
            if (!param.page.HasValue || param.page.Value < 1)
            {
                param.page = 1;
            }

            return param;
        }

        /// <summary>
        /// One page of the list; args["total"] holds the number of rows of all pages.
        /// </summary>
        public IEnumerable GetData(BaseQueryParam param, out Dictionary<string, object> args)
        {
            param = SetDefaultValuesBaseQueryParamForGetAll(param ?? new TQ());
            var rows = GetAllDAO().GetAll(param, SortingValue.Parse(param.sort) ?? DefaultSortGetAll(), out int total);
            args = new Dictionary<string, object> { { "total", total } };
            return rows;
        }

        public virtual T GetById(long id)
        {
            return GetDAO<AbstractDAO<T>>().GetById(id);
        }

        /// <summary>
        /// Checks the item's data annotations; the result carries the caller's answers to questions.
        /// </summary>
        public virtual ValidateResult IsValidate(T item, BaseParamValidate baseParamValidate)
        {
            var result = new ValidateResult { IsValidate = true, Answers = baseParamValidate?.Answers };
            var errors = new List<ValidationResult>();
            if (item != null && !Validator.TryValidateObject(item, new ValidationContext(item), errors, true))
            {
                errors.ForEach(x => result.AddError(x.ErrorMessage));
            }

            return result;
        }

        /// <summary>
        /// The signed-in inspector, its inspectorate loaded on first use.
        /// </summary>
        protected Inspector CurrentUserInspector
        {
            get
            {
                var inspector = Current.Inspector;
                if (inspector != null && inspector.Inspectorate == null && inspector.Inspectorate_Id.HasValue)
                {
                    inspector.Inspectorate = CurrentUserInspectorate;
                }

                return inspector;
            }
        }

        protected Inspectorate CurrentUserInspectorate
        {
            get { return Current.Inspectorate_Id.HasValue ? GetInspectorateDAO().GetById(Current.Inspectorate_Id.Value) : null; }
        }

        protected InspectorateDAO GetInspectorateDAO()
        {
            return daoFactory.GetDAO<InspectorateDAO>();
        }

        protected InspectorDAO GetInspectorDAO()
        {
            return daoFactory.GetDAO<InspectorDAO>();
        }
    }

    public class BaseBLL<T> : BaseBLL<T, BaseQueryParam> where T : class, new()
    {
        protected BaseBLL(List<UserRights> userRights, UnitOfWorkBase uow)
            : base(userRights, uow)
        {
        }

        protected BaseBLL(List<UserRights> userRights, UnitOfWorkBase uow, ICheckRightItem checkRightItem)
            : base(userRights, uow, checkRightItem)
        {
        }
    }
}
