namespace IS.DaldeNia.Core.Data.Enums
{
    /// <summary>
    /// Printed reports on special documents.
    /// </summary>
    public enum SpecialDocumentPrintReportEnum
    {
        /// <summary>
        /// The act of writing off strict-account blanks.
        /// </summary>
        ActBlankStrong
    }
}
