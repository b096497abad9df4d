/*
 * Decides whether an inspector may change a link between a vehicle mark and an origin factory. The
 * Mark and then the OriginFactory are checked through a CentralizationDictionaryValidateRightItem
 * built with the same option getter and option type id. If that fails but the option read through
 * IGetOption is on, the link can still pass. It does so when both sides belong to one inspectorate
 * whose id passes IsMainInspectorateId. GetErrorMessage returns the text held in _errorMessage.
 */
using System;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Platform.BLL.Interface;
using IS.DaldeNia.Platform.BLL.Validate;
using IS.DaldeNia.Platform.Core.Data;
using IS.DaldeNia.Platform.DAL.Common;

namespace IS.DaldeNia.BLL.NSI.Validate
{
    /// <summary>
    /// Реализация интерфейса прав на основе связки завода и марки транспортного средства
    /// </summary>
    public class MarkOriginFactoryValidateRightItem : ICheckRightItem
    {
        private readonly IGetOption _iGetOption;
        private readonly long _optionType_Id;

        private string _errorMessage = "Редактирование, удаление записей и операций других инспекций запрещено.";

        private MarkOriginFactoryValidateRightItem() { }

        public MarkOriginFactoryValidateRightItem(IGetOption iGetOption, long optionTYpe_Id)
        {
            _iGetOption = iGetOption;
            _optionType_Id = optionTYpe_Id;
        }

        public bool CheckInspectorateCRUDRights<T>(Inspector inspector, T item, out long? itemInspectorate_Id)
        {
            // The option is read once, before the checks, and is used only to allow the fallback
            // below.
            var isMain = _iGetOption.GetOptionBoolean(_optionType_Id);
            
            var res = false;

            itemInspectorate_Id = null;

            if (!(item is MarkOriginFactory))
            {
                throw new Exception("Объект для проверки прав не является связкой завода и марки ТС");
            }
            // The OriginFactory check runs only after the Mark check passed, and its out value
            // replaces the Mark's. The fallback below never changes itemInspectorate_Id.
            res = new CentralizationDictionaryValidateRightItem(_iGetOption, _optionType_Id).CheckInspectorateCRUDRights<Mark>(inspector, (item as MarkOriginFactory).Mark, out itemInspectorate_Id);
            if (res)
            {
                res = new CentralizationDictionaryValidateRightItem(_iGetOption, _optionType_Id).CheckInspectorateCRUDRights<OriginFactory>(inspector,
                    (item as MarkOriginFactory).OriginFactory, out itemInspectorate_Id);
            }         
            
            // Example: the checks fail, the option is on, and Mark and OriginFactory both have
            // Inspectorate_Id 12000. The ids are equal and both end in "000" after their first two
            // digits, so res becomes true. If both inspectorate ids are null they compare equal,
            // but IsMainInspectorateId returns false for null, so res stays false.
            if (!res && isMain)
            {
                if ((item as MarkOriginFactory).Mark?.Inspectorate_Id == (item as MarkOriginFactory).OriginFactory?.Inspectorate_Id  &&
                    IsMainInspectorateId<OriginFactory>((item as MarkOriginFactory).OriginFactory?.Inspectorate_Id) && 
                    IsMainInspectorateId<OriginFactory>((item as MarkOriginFactory).Mark?.Inspectorate_Id))
                {
                    res = true;
                }
            }

            return res;
        }

        /// <summary>
        /// Compares the part of the id's text after its first two characters with "000". For 12000
        /// that part is "000", so the result is true. For 123000 it is "3000", so the result is
        /// false. A two-digit id leaves an empty string and gives false. A one-digit id makes
        /// Substring throw.
        /// </summary>
        private static bool IsMainInspectorateId<T>(long? id) where T : InspectorateDomainObject
        {
            if (!id.HasValue)
            {
                return false;
            }
            return id.ToString().Substring(2) == "000";
        }

        private void SetErrorMesage(bool isMain)
        {
            if (isMain)
            {
                _errorMessage = String.Format(@"Управление данными в справочнике запрещено! Включен режим централизованного ведения справочника!");
            }
            else
            {
                _errorMessage = "Редактирование, удаление записей и операций других инспекций запрещено.";
            }
        }

        public string GetErrorMessage()
        {
            return _errorMessage;
        }

    }
}
