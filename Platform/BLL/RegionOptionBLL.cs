/*
 * Answers IGetOption lookups, as CentralizationDictionaryValidateRightItem makes, by passing each
 * option id to the RegionOptionDAO obtained through GetDAO, where the stored value is read and
 * turned into a boolean or a string.
 */
using System.Collections.Generic;
using IS.DaldeNia.Platform.Core.Data;
using IS.DaldeNia.Platform.DAL.Common;

namespace IS.DaldeNia.Platform.BLL
{
    /// <summary>
    /// Reads region options for the signed-in user.
    /// </summary>
    public class RegionOptionBLL : BaseBLL<RegionOptionValue>, IGetOption
    {
        public RegionOptionBLL(List<UserRights> userRights, UnitOfWorkBase uow)
            : base(userRights, uow)
        {
        }

        public bool GetOptionBoolean(long optionId)
        {
            return GetDAO<RegionOptionDAO>().GetOptionBoolean(optionId);
        }

        public string GetOptionString(long optionId)
        {
            return GetDAO<RegionOptionDAO>().GetOptionString(optionId);
        }
    }
}
