// Stand-in for Microsoft.Office.Interop.Excel (Excel's COM program, Windows only): just the types
// and members that Reports/ReportHandler.cs names.
namespace Microsoft.Office.Interop.Excel
{
    public enum XlPageOrientation
    {
        xlPortrait = 1,
        xlLandscape = 2
    }

    public enum XlReferenceStyle
    {
        xlR1C1 = -4150,
        xlA1 = 1
    }

    public class Application
    {
        public XlReferenceStyle ReferenceStyle { get; set; } = XlReferenceStyle.xlA1;
    }
}
