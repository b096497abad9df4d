/*
 * Keeps one static Excel application instance for template reports, creating it on first use and
 * replacing it when it stops answering. Template type "1" is the only one served; any other value,
 * null included, throws.
 */
using System;


using Excel = Microsoft.Office.Interop.Excel;
using XlPageOrientation = Microsoft.Office.Interop.Excel.XlPageOrientation;

namespace IS.DaldeNia.BLL.NSI.Reports
{
    /// <summary>
    /// Построение отчетов на основе шаблонов
    /// </summary>
    public static class ReportHandler
    {
        private static dynamic excel;
        private static string templateType;

        private static dynamic OpenWorkbook()
        {
            if (templateType == "1")
            {
                if (excel == null)
                    excel = new Excel.Application();
                try
                {
                    // The read is only a probe: if the Excel process is gone it throws, and the
                    // catch starts a new instance.
                    _ = excel.ReferenceStyle;
                }
                catch // in case excel was aborted by user, recreate
                {
                    excel = new Excel.Application();
                    GC.Collect();
                }
                return excel;
            }

            throw new Exception("Отсутствует поддержка OpenOffice.");
        }
    }
}
