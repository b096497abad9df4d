/*
 * Serves an inspector's delegated rights: it lists the delegations an inspector has made, resolves
 * the inspectors who receive them, and validates a delegation. The inspector passed to the fuller
 * constructor becomes the current inspector. Both the listing of its own delegations and the
 * inspectorate checks compare against that inspector. Paged lists go through the delegated-rights
 * DAO, which is built on the service's unit of work, while recipient lookups by id open a unit of
 * work of their own. Validation runs the base checks first, then adds owner and recipient
 * inspectorate errors to the same result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IS.DaldeNia.Platform.BLL;
using IS.DaldeNia.Platform.Core.Data;
using IS.DaldeNia.Platform.BLL.Common;
using IS.DaldeNia.Platform.BLL.Param;
using IS.DaldeNia.BLL.Common;
using IS.DaldeNia.Platform.DAL.Common;
using IS.DaldeNia.Platform.Core.Data.Infrastructure.ParamQuery;
using IS.DaldeNia.DAL.Common;

namespace IS.DaldeNia.BLL.NSI.InspectorBLL
{
    public class DelegatedRightsService : BaseBLL<DelegatedRights>, IDelegatedRightsService
    {
        /// <summary>
        /// Set only by the constructor that takes an inspector; GetCurrentDelegates and both
        /// inspectorate checks read its Id and Inspectorate_Id.
        /// </summary>
        private Inspector _currentInspector;

        /// <summary>
        /// Делегированные права инспектора
        /// </summary>
        private DelegatedRightsDAO delegatedRightsDAO;

        public DelegatedRightsService(List<UserRights> userRights, UnitOfWorkBase uow)
        : base(userRights, uow)
        {
        }

        /// <summary>
        /// Keeps the inspector and builds the DAO on the same unit of work given to the base class,
        /// so these queries share the caller's unit of work.
        /// </summary>
        public DelegatedRightsService(Inspector inspector, List<UserRights> userRights, UnitOfWorkBase uow)
            : this(userRights, uow)
        {
            _currentInspector = inspector;
            delegatedRightsDAO= new DelegatedRightsDAO(uow);
        }


        /// <summary>
        /// Получение делегированных прав инспектора аутентификации
        /// </summary>
        /// <returns></returns>
        public List<DelegatedRights> GetCurrentDelegates()
        {
            return delegatedRightsDAO.GetForDelegatingInspector(_currentInspector.Id);
        }

        /// <summary>
        /// Получение делегированных прав по инспектору-владельцу
        /// </summary>
        /// <returns></returns>
        public List<DelegatedRightsView> GetDelegatesByInspectorOwner(long inspector_Id, int page, int limit, string sort, string search, out ITotalCounter totalCounter)
        {
            // A null, empty or blank sort falls back to ordering by InspectorFullName; paging,
            // search and the total count come back from the DAO as it returns them.
            if (string.IsNullOrWhiteSpace(sort))
            {
                sort = "InspectorFullName";
            }
            return delegatedRightsDAO.GetDelegatesByInspectorOwner(inspector_Id, page, limit, sort, search, out totalCounter);
        }

       

        protected List<InspectorView> GetRecipientsByDelegateId(long? delegation_Id)
        {
            List<InspectorView> items = new List<InspectorView>();


            // A null, zero or negative id gives an empty list without a DAO call.
            if (delegation_Id != null && delegation_Id > 0)
            {
                DelegatedRights delegationWithInspRecipients = delegatedRightsDAO.GetByIdWithRecipients(delegation_Id.Value);

                // Maps each recipient of the loaded delegation to a view; Inspectorate_Id is read
                // through .Value, so each recipient is expected to have an inspectorate.
                items.AddRange(delegationWithInspRecipients.InspectorRecipient.Select(p =>
                        new InspectorView
                        {
                            Id = p.Id,
                            FullName = p.FullName,
                            Inspectorate_Id = p.Inspectorate_Id.Value
                        }).ToList());
            }
            return items;
        }

        protected List<InspectorView> GetRecipientsByInspectorIds(List<long> ids)
        {
            // Reads through a new unit of work of its own rather than the one given to the
            // constructor.
            InspectorViewWebDAO inspectorDAO = new InspectorViewWebDAO(new UnitOfWork(false));
            return inspectorDAO.GetByListIds(ids);
        }

        protected List<InspectorView> GetInsertedRecepients(long[] insertedInspectorsIds)
        {
            List<InspectorView> insertedInspector = null;

            // Null or empty input gives an empty list, so callers never receive null.
            if (insertedInspectorsIds != null && insertedInspectorsIds.Count() > 0)
            {
                insertedInspector = new InspectorDAO(new UnitOfWork(false)).GetByIds(insertedInspectorsIds)
                    .Select(p =>
                        new InspectorView
                        {
                            Id = p.Id,
                            FullName = p.FullName,
                            Inspectorate_Id = p.Inspectorate_Id.Value
                        }).ToList();
            }
            else
            {
                insertedInspector = new List<InspectorView>();
            }
            return insertedInspector;
        }

        public ResponseRecipientsList GetRecipients(DelegatedRecipientsQueryParam param)
        {
            List<InspectorView> items = null;

            // Only the ids of the supplied recipients are used, and the inspectors are reloaded as
            // views; with no recipients the response is an empty list with Count 0.
            if (param.InspectorRecipients != null && param.InspectorRecipients.Count > 0)
            {
                items = GetRecipientsByInspectorIds(param.InspectorRecipients.Select(x=>x.Id).ToList());
            }
            else
            {
                return new ResponseRecipientsList{Recepients = new List<InspectorView>(), Count=0}; 
            }           

            // Count is the size of the list that GetSearchAndSort returns, not the number of ids
            // passed in.
            items = LinqQueryParamDeserialize.GetSearchAndSort(items, param, "FullName");            
            return new ResponseRecipientsList { Recepients = items, Count = items.Count };
        }

        #region Validation
        /// <summary>
        /// Returns false on the first failed rule; a missing owner stops the check before the
        /// inspectorate comparison, so an absent owner is never dereferenced.
        /// </summary>
        private bool ValidateByOwnerInspectorate(DelegatedRights item, ValidateResult validateResult)
        {

            if (item.InspectorOwner_Id == null || item.InspectorOwner == null)
            {
                validateResult.IsValidate = false;
                validateResult.Message += "\r\nОтсутствует ссылка на владельца прав";
                validateResult.MessageType = MessageType.Error;
                return false;
            }
            //Права делегирует только инспектор из своей инспекции
            if (_currentInspector.Inspectorate_Id != item.InspectorOwner.Inspectorate_Id)
            {
                validateResult.IsValidate = false;
                validateResult.Message += "\r\nДелегировать права можно только права инспектора из той же инспекции";
                validateResult.MessageType = MessageType.Error;
                return false;
            }
            return true;
        }

        /// <summary>
        /// True when no recipient's inspectorate differs from the current inspector's, so an empty
        /// recipient list passes; with current inspectorate 5 and recipients in 5 and 7, it gives
        /// false.
        /// </summary>
        private bool ValidateByRecipientsInspectorate(DelegatedRights item)
        {
            //Инспектора, которым делегируются права, должны быть из той же инспекции, что и сам инспектор
            return !item.InspectorRecipient.Any(x => x.Inspectorate_Id != _currentInspector.Inspectorate_Id);
        }

        public override ValidateResult IsValidate(DelegatedRights item, BaseParamValidate baseParamValidate)
        {
            ValidateResult validateResult = base.IsValidate(item, baseParamValidate);
            
            // The return value is not needed because any failure is written straight into
            // validateResult.
            ValidateByOwnerInspectorate(item, validateResult);

            // Runs even when the owner check failed, so one result can carry both messages, each
            // appended after a line break.
            if (!ValidateByRecipientsInspectorate(item))
            {
                validateResult.IsValidate = false;
                validateResult.Message += "\r\nИнспектор может делегировать права только инспекторам из своей инспекции";
                validateResult.MessageType = MessageType.Error;
            }

            return validateResult;
        }
        #endregion

    }

    /// <summary>
    /// Query options plus the recipients whose ids GetRecipients resolves.
    /// </summary>
    public class DelegatedRecipientsQueryParam : BaseQueryParam
    {
        public List<Inspector> InspectorRecipients { get; set; }
        public long Delegation_Id { get; set; }
    }

    /// <summary>
    /// Result of GetRecipients: the recipient views, with Count equal to the number of entries in
    /// Recepients.
    /// </summary>
    public class ResponseRecipientsList
    {
        public List<InspectorView> Recepients { get; set; }
        public int Count { get; set; }
    }
}
