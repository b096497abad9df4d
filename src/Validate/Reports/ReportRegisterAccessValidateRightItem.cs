/*
 * Allows changes only to administrators. A null inspector throws, and so does an inspector with no
 * inspectorate id, even one who is an administrator. After those checks the result is simply
 * inspector.IsAdministrator.
 */
using System;
using IS.DaldeNia.Platform.BLL.Interface;
using IS.DaldeNia.Platform.Core.Data;
using IS.DaldeNia.Platform.DAL.Common;

namespace IS.DaldeNia.BLL.NSI.Validate.Reports
{
    public class ReportRegisterAccessValidateRightItem : ICheckRightItem
    {
        public string GetErrorMessage()
        {
            return "Редактирование, удаление записей разрешено только администратору.";
        }

        public bool CheckInspectorateCRUDRights<T>(Inspector inspector, T item, out long? itemInspectorate_Id)
        {
            if (inspector == null)
            {
                throw new Exception("Parameter 'inspector' can't be null");
            }
            if (inspector.Inspectorate_Id == null)
            {
                throw new Exception("Inspectorate of inspector can't be null");
            }

            // The item is never examined, so the out inspectorate id is always null.
            itemInspectorate_Id = null;

            if (!inspector.IsAdministrator)
            {
                return false;
            }

            return true;
        }
    }
}
