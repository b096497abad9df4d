/*
 * Contract for delegated inspector rights. It covers paged listing of delegates owned by an
 * inspector, current delegations, recipient lookup, and validation of a delegation before saving.
 */
using System.Collections.Generic;
using IS.DaldeNia.Platform.Core.Data;
using IS.DaldeNia.Platform.DAL.Common;
using IS.DaldeNia.Platform.BLL.Param;
using IS.DaldeNia.Platform.BLL.Common;
using IS.DaldeNia.BLL.NSI.InspectorBLL;

namespace IS.DaldeNia.BLL.NSI.InspectorBLL
{
    /// <summary>
    /// Интерфейс DelegatedRightsService
    /// </summary>
    public interface IDelegatedRightsService
    {
        /// <summary>
        /// The page, limit, sort and search arguments shape one page; the out counter reports the
        /// total.
        /// </summary>
        List<DelegatedRightsView> GetDelegatesByInspectorOwner(long inspector_Id, int page, int limit, string sort, string search, out ITotalCounter totalCounter);

        List<DelegatedRights> GetCurrentDelegates();

        ResponseRecipientsList GetRecipients(DelegatedRecipientsQueryParam param);

        ValidateResult IsValidate(DelegatedRights delegatedRights, BaseParamValidate baseParamValidate);
    }
}
