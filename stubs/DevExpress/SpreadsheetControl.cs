// Stand-in for DevExpress's WPF SpreadsheetControl, a commercial control that no registry here
// serves. It is a plain WPF Control under the vendor's name, so the wrapper builds; it adds nothing.
namespace DevExpress.Xpf.Spreadsheet
{
    public class SpreadsheetControl : System.Windows.Controls.Control
    {
    }
}
