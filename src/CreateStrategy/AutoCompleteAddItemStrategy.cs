/*
 * Add strategy for AutoComplete. After the base strategy creates the result, the result's
 * inspector binding is set by the current inspector's UseAutoCompleteInspector option. The full
 * AutoCompleteType record is then loaded through the type BLL when an id is given.
 */
using System;
using IS.DaldeNia.BLL.Common.Interfaces;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Platform.BLL.GetItemStrategy;
using IS.DaldeNia.Platform.BLL.Interface;
using IS.DaldeNia.Platform.DAL.Common;
using IS.DaldeNia.Platform.Core.Data.Infrastructure.ParamQuery;

namespace IS.DaldeNia.BLL.NSI.CreateStrategy
{
    public class AutoCompleteAddItemStrategy : AddItemStrategy<AutoComplete>
    {
        /// <summary>
        /// The option BLL is read for the current inspector, and the type BLL loads
        /// AutoCompleteType by id. Both are supplied by the caller.
        /// </summary>
        protected IUserOptionWebBLL userOptionWebBLL;
        protected IBaseBLL<AutoCompleteType, BaseQueryParam> autoCompleteTypeBLL;

        public AutoCompleteAddItemStrategy(IAbstractDAO<AutoComplete> dao, UnitOfWorkBase uow,
            IUserOptionWebBLL userOptionWebBLL, IBaseBLL<AutoCompleteType, BaseQueryParam> autoCompleteTypeBLL)
            : base(dao, uow)
        {
            this.userOptionWebBLL = userOptionWebBLL;
            this.autoCompleteTypeBLL = autoCompleteTypeBLL;
        }

        protected override AutoComplete CreateItem(AutoComplete item)
        {
            var res = base.CreateItem(item);

            // When the inspector option is on, a bound inspector is required and copied, otherwise
            // creation fails. When it is off, the binding is cleared on res, so the value is shared.
            if (userOptionWebBLL.GetOptionBoolean(Current.Inspector.Id, "UseAutoCompleteInspector"))
            {
                // The inspector id is copied from the incoming item, not taken from the current
                // user.
                if (item.Inspector_Id.HasValue)
                    res.Inspector_Id = item.Inspector_Id;
                else
                    throw new Exception("Не заполнена инспекция!");
            }
            else
            {
                // Both the id and the navigation property are cleared, so neither one keeps a
                // binding on res.
                res.Inspector_Id = null;
                res.Inspector = null;
            }

            // With no type id, res keeps whatever AutoCompleteType the base CreateItem gave it.
            if (item.AutoCompleteType_Id.HasValue)
                res.AutoCompleteType = this.autoCompleteTypeBLL.GetById(item.AutoCompleteType_Id.Value);

            return res;
        }
    }
}
