/*
 * Decides whether an inspector may change a link between a vehicle mark and an engine model by
 * checking each side of the link in turn. Both checks go to a
 * CentralizationDictionaryValidateRightItem built with the same option getter and option type id.
 * The link passes only when the Mark check and then the EngineModel check both return true.
 * GetErrorMessage returns whatever text _errorMessage holds at that moment.
 */
using System;
using IS.DaldeNia.Platform.Core.Data;
using IS.DaldeNia.Platform.DAL.Common;
using IS.DaldeNia.Platform.BLL.Interface;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Platform.BLL.Validate;

namespace IS.DaldeNia.BLL.NSI.Validate
{
    /// <summary>
    /// Реализация интерфейса прав на основе связки марки и модели двигателя транспортного средства
    /// </summary>
    public class MarkEngineModelValidateRightItem : ICheckRightItem
    {
        private readonly IGetOption _iGetOption;
        private readonly long _optionType_Id;

        /// <summary>
        /// Starts as the message about other inspectorates' records. SetErrorMesage switches it to
        /// the centralized-mode message when isMain is true and back when it is false.
        /// </summary>
        private string _errorMessage = "Редактирование, удаление записей и операций других инспекций запрещено.";

        private MarkEngineModelValidateRightItem() { }

        public MarkEngineModelValidateRightItem(IGetOption iGetOption, long optionTYpe_Id)
        {
            _iGetOption = iGetOption;
            _optionType_Id = optionTYpe_Id;
        }

        public bool CheckInspectorateCRUDRights<T>(Inspector inspector, T item, out long? itemInspectorate_Id)
        {
            bool res = false;

            itemInspectorate_Id = null;

            // An item of any other type throws instead of returning false.
            if (!(item is MarkEngineModel))
            {
                throw new Exception("Объект для проверки прав не является связкой завода и марки ТС");
            }
            // The EngineModel check runs only if the Mark check passed. Its out value then
            // overwrites the one from the Mark check, so itemInspectorate_Id holds the
            // inspectorate from the last check that ran.
            res = new CentralizationDictionaryValidateRightItem(_iGetOption, _optionType_Id).CheckInspectorateCRUDRights<Mark>(inspector, (item as MarkEngineModel).Mark, out itemInspectorate_Id);
            if (res)
            {
                res = new CentralizationDictionaryValidateRightItem(_iGetOption, _optionType_Id).CheckInspectorateCRUDRights<EngineModel>(inspector,
                    (item as MarkEngineModel).EngineModel, out itemInspectorate_Id);
            }

            return res;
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
