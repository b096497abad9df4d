/*
 * Decides on changes to a QuadcopterCar by checking the file the car belongs to, not the car
 * itself. The QuadcopterFile is passed to BaseValidateRightItem, and that call's result and out
 * inspectorate id are returned unchanged.
 */
using System;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Platform.BLL.Interface;
using IS.DaldeNia.Platform.BLL.Validate;
using IS.DaldeNia.Platform.Core.Data;

namespace IS.DaldeNia.BLL.NSI.Validate
{
    /// <summary>
    /// Реализация интерфейса прав
    /// </summary>
    public class QuadcopterCarRightItem : ICheckRightItem
    {
        public bool CheckInspectorateCRUDRights<T>(Inspector inspector, T item, out long? itemInspectorate_Id)
        {
            // The item must be a QuadcopterCar with its QuadcopterFile loaded. A missing file
            // throws instead of returning false.
            if ((item as QuadcopterCar).QuadcopterFile == null)
            {
                throw new Exception("В объекте для проверки отсутствует ссылка на файл");
            }
            return new BaseValidateRightItem().CheckInspectorateCRUDRights(inspector, (item as QuadcopterCar).QuadcopterFile, out itemInspectorate_Id);
        }

        public string GetErrorMessage()
        {
            return "Редактирование, удаление записей и операций других инспекций запрещено.";
        }
    }
}
