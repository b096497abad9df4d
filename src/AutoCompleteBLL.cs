/*
 * Manages remembered autocomplete values, filtered per inspector when the inspector's
 * "UseAutoCompleteInspector" option is on and shared when it is off. The constructor installs an
 * add strategy that is given its own option and type BLLs. List queries get their inspector filter
 * set from that option before the base defaults apply. AddValue stores a batch of typed values
 * through the DAO, and GetAutoCompleteValueData gathers the stored values for several types at
 * once.
 */
using IS.DaldeNia.BLL.Common;
using IS.DaldeNia.BLL.Common.Interfaces;
using IS.DaldeNia.BLL.NSI.CreateStrategy;
using IS.DaldeNia.DAL.Common;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Core.Data.Infrastructure.ParamQuery.NSI;
using IS.DaldeNia.Platform.BLL;
using IS.DaldeNia.Platform.BLL.Infrastructure.Enum;
using IS.DaldeNia.Platform.Core.Data;
using IS.DaldeNia.Platform.Core.Data.Infrastructure.ParamQuery;
using IS.DaldeNia.Platform.DAL.Common;
using System;
using System.Collections.Generic;
using System.Linq;

namespace IS.DaldeNia.BLL.NSI
{
    public class AutoCompleteBLL : AbstractCRUDBLL<AutoComplete, AutoCompleteQueryParam>
    {
        /// <summary>
        /// Backing store for the lazy UserOptionWebBLL property; it stays null until that property
        /// is first read.
        /// </summary>
        private IUserOptionWebBLL userOptionWebBLL;

        public AutoCompleteBLL(List<UserRights> userRights, UnitOfWorkBase uow) : base(userRights, uow)
        {
            // These instances exist only as locals and are handed to the add strategy; they are
            // not stored in the field.
            IUserOptionWebBLL userOptionWebBLL = new UserOptionWebBLL(_userRights, uow);
            IBaseBLL<AutoCompleteType, BaseQueryParam> autoCompleteTypeBLL = new AutoCompleteTypeBLL(_userRights, uow);
            GetItemStrategyFactory().ReplaceStrategy(Platform.Core.Data.Enum.ExecuteType.Add, new AutoCompleteAddItemStrategy(GetCRUDDAO(), uow, userOptionWebBLL, autoCompleteTypeBLL));
        }

        /// <summary>
        /// Gets the user option web bll.
        /// </summary>
        /// <value>
        /// The user option web bll.
        /// </value>
        protected virtual IUserOptionWebBLL UserOptionWebBLL
        {
            get
            {
                // The option BLL is created on first access and reused for later calls on this
                // instance.
                if (userOptionWebBLL == null)
                {
                    userOptionWebBLL = new UserOptionWebBLL(_userRights, uow);
                }
                return userOptionWebBLL;
            }
        }

        protected override IAbstractGetAllDAO GetAllDAO()
        {
            return GetDAOFactory().GetDAO<AutoCompleteDAO, IAbstractGetAllDAO>();
        }

        public override IAbstractDAO<AutoComplete> GetCRUDDAO()
        {
            return GetDAOFactory().GetDAO<AutoCompleteDAO, IAbstractDAO<AutoComplete>>();
        }

        protected override SortingValue DefaultSortGetAll()
        {
            return new SortingValue("ValueData");
        }

        protected override BaseQueryParam SetDefaultValuesBaseQueryParamForGetAll(BaseQueryParam param)
        {
            // Any other parameter type throws before any option is read.
            if (!(param is AutoCompleteQueryParam))
            {
                throw new Exception("param не является типом AutoCompleteQueryParam.");
            }
            AutoCompleteQueryParam autoCompleteQuery = (AutoCompleteQueryParam)param;
            // The option turns the per-inspector filter on or off. When it is off, Inspector_Id is
            // set to null, which overwrites any value the caller placed there.
            if (UserOptionWebBLL.GetOptionBoolean(Current.Inspector.Id, "UseAutoCompleteInspector"))
            {
                autoCompleteQuery.Inspector_Id = CurrentUserInspector.Id;
            }
            else
            {
                autoCompleteQuery.Inspector_Id = null;
            }
            return base.SetDefaultValuesBaseQueryParamForGetAll(param);
        }

        /// <summary>
        /// Each dictionary key is a type code, optionally marked with '#', and each value is the
        /// text to store. For example, {"#Street": "Main"} stores "Main" under type code "Street".
        /// </summary>
        public void AddValue(Dictionary<string, string> dic)
        {
            IAutoCompleteDAO autoCompleteDAO = GetDAOFactory().GetDAO<AutoCompleteDAO, IAutoCompleteDAO>();
            IAutoCompleteTypeDAO autoCompleteTypeDAO = GetDAOFactory().GetDAO<AutoCompleteTypeDAO, IAutoCompleteTypeDAO>();

            // When the option is on, values are stored under the current inspector; when it is off,
            // they are stored with no inspector and shared.
            long? currentUserInspectorId = UserOptionWebBLL.GetOptionBoolean(Current.Inspector.Id, "UseAutoCompleteInspector") ? Current.Inspector_Id : (long?)null;

            // Load runs once, before any value is added in the loop.
            autoCompleteDAO.Load();

            foreach (KeyValuePair<string, string> keyValuePair in dic)
            {
                var key = keyValuePair.Key;
                var value = keyValuePair.Value;

                // An entry whose key or value is null, empty or whitespace is skipped without an
                // error.
                if (string.IsNullOrWhiteSpace(key) || string.IsNullOrWhiteSpace(value))
                {
                    continue;
                }

                string autoCompleteTypeName = key.Replace("#", "");
                var autoCompleteType = autoCompleteTypeDAO.GetByCode(autoCompleteTypeName);
                if (autoCompleteType == null)
                {
                    // The exception stops the loop, so entries handled earlier in the same call
                    // have already been passed to the DAO.
                    throw new Exception("No autocomplete found with code " + autoCompleteTypeName);
                }

                autoCompleteDAO.AddValue(currentUserInspectorId, value, autoCompleteType.Id, true);
            }
        }

        /// <summary>
        /// Returns one inner list for each input type, in the same order as the input. An empty
        /// input gives an empty result.
        /// </summary>
        public List<List<string>> GetAutoCompleteValueData(List<AutoCompleteType> autoCompleteTypeList)
        {
            List<List<string>> resultList = new List<List<string>>();
            Dictionary<string, object> args;
            var res = new AutoCompleteQueryParam();
            foreach (var currentAutoCompleteType in autoCompleteTypeList)
            {
                // One query object is reused for every type, and only Type_Id changes between
                // iterations. The out arguments from GetData are not used.
                res.Type_Id = currentAutoCompleteType.Id;
                resultList.Add(GetData(res, out args).OfType<AutoComplete>().Select(x => x.ValueData).ToList());
            }

            return resultList;
        }
    }
}
