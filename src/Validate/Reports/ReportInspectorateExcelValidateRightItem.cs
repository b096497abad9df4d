/*
 * Lets an inspector change a report's Excel data only when the report belongs to the inspector's
 * own inspectorate. The inspector and its inspectorate id must be set, and the item must be a
 * ReportInspectorateExcel with its ReportInspectorate loaded. Each missing piece throws. The
 * report's inspectorate id is passed back through the out parameter whether or not access is
 * granted.
 */
using System;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Platform.BLL.Interface;
using IS.DaldeNia.Platform.Core.Data;
using IS.DaldeNia.Platform.DAL.Common;

namespace IS.DaldeNia.BLL.NSI.Validate.Reports
{
    public class ReportInspectorateExcelValidateRightItem : ICheckRightItem
    {
        public string GetErrorMessage()
        {
            return "Редактирование, удаление записей и операций других инспекций запрещено.";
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

            itemInspectorate_Id = null;

            if (!(item is ReportInspectorateExcel))
            {
                throw new Exception("Объект для проверки прав не является сущностью данных отчёта инспекции.");
            }
            var reportInspectorateExcel = item as ReportInspectorateExcel;
            if (reportInspectorateExcel.ReportInspectorate == null)
            {
                throw new Exception("У объекта для проверки отсуствуют информация об отчёте инспекции.");
            }
            itemInspectorate_Id = reportInspectorateExcel.ReportInspectorate.Inspectorate_Id;

            // Example: an inspector in inspectorate 5 and a report in 5 gives true. A report in 6,
            // or a report with a null inspectorate id, gives false.
            if (!(itemInspectorate_Id != null && inspector.Inspectorate_Id == itemInspectorate_Id))
            {
                return false;
            }

            return true;
        }
    }
}
