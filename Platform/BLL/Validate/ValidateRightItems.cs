using IS.DaldeNia.Platform.BLL.Interface;
using IS.DaldeNia.Platform.Core.Data;
using IS.DaldeNia.Platform.DAL.Common;

namespace IS.DaldeNia.Platform.BLL.Validate
{
    /// <summary>
    /// An item of an inspectorate may be changed only by that inspectorate's inspectors; items of
    /// no inspectorate by anyone.
    /// </summary>
    public class BaseValidateRightItem : ICheckRightItem
    {
        public virtual bool CheckInspectorateCRUDRights<T>(Inspector inspector, T item, out long? itemInspectorate_Id)
        {
            itemInspectorate_Id = (item as InspectorateDomainObject)?.Inspectorate_Id;
            return itemInspectorate_Id == null || inspector?.Inspectorate_Id == itemInspectorate_Id;
        }

        public virtual string GetErrorMessage()
        {
            return "Редактирование, удаление записей и операций других инспекций запрещено.";
        }

        /// <summary>
        /// The main inspectorate has code 0.
        /// </summary>
        protected static bool IsMainInspectorate(Inspector inspector)
        {
            return inspector?.Inspectorate?.Code == 0;
        }
    }

    /// <summary>
    /// Only inspectors of the main inspectorate may change items.
    /// </summary>
    public class OnlyMainInspectorateValidateRightItem : BaseValidateRightItem
    {
        public override bool CheckInspectorateCRUDRights<T>(Inspector inspector, T item, out long? itemInspectorate_Id)
        {
            itemInspectorate_Id = (item as InspectorateDomainObject)?.Inspectorate_Id;
            return IsMainInspectorate(inspector);
        }

        public override string GetErrorMessage()
        {
            return "Изменение данных справочника разрешено только главной инспекции.";
        }
    }

    /// <summary>
    /// While the region option of a centralised dictionary is on, only the main inspectorate may
    /// change it; otherwise the inspectorate rule of BaseValidateRightItem applies.
    /// </summary>
    public class CentralizationDictionaryValidateRightItem : BaseValidateRightItem
    {
        private readonly IGetOption getOption;
        private readonly long optionTypeId;
        private bool isCentralized;

        public CentralizationDictionaryValidateRightItem(IGetOption getOption, long optionTypeId)
        {
            this.getOption = getOption;
            this.optionTypeId = optionTypeId;
        }

        public override bool CheckInspectorateCRUDRights<T>(Inspector inspector, T item, out long? itemInspectorate_Id)
        {
            isCentralized = getOption.GetOptionBoolean(optionTypeId);
            if (isCentralized)
            {
                itemInspectorate_Id = (item as InspectorateDomainObject)?.Inspectorate_Id;
                return IsMainInspectorate(inspector);
            }

            return base.CheckInspectorateCRUDRights(inspector, item, out itemInspectorate_Id);
        }

        public override string GetErrorMessage()
        {
            return isCentralized
                ? "Управление данными в справочнике запрещено! Включен режим централизованного ведения справочника!"
                : base.GetErrorMessage();
        }
    }
}
