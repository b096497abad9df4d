using System.Collections.Generic;
using System.Linq;
using IS.DaldeNia.BLL.Common.Interfaces;
using IS.DaldeNia.Platform.BLL;
using IS.DaldeNia.Platform.Core.Data;
using IS.DaldeNia.Platform.DAL.Common;

namespace IS.DaldeNia.BLL.Common
{
    /// <summary>
    /// Reads the options that each inspector sets for themselves.
    /// </summary>
    public class UserOptionWebBLL : BaseBLL<UserOption>, IUserOptionWebBLL
    {
        public UserOptionWebBLL(List<UserRights> userRights, UnitOfWorkBase uow)
            : base(userRights, uow)
        {
        }

        /// <summary>
        /// "1" and "true" (case aside) mean on; an option the inspector never set is off.
        /// </summary>
        public bool GetOptionBoolean(long inspectorId, string optionCode)
        {
            var value = uow.Context.Set<UserOption>()
                .Where(x => x.Inspector_Id == inspectorId && x.Code == optionCode)
                .Select(x => x.ValueData).FirstOrDefault()?.Trim();
            return value == "1" || string.Equals(value, "true", System.StringComparison.OrdinalIgnoreCase);
        }
    }
}
