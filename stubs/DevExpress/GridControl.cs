// Stand-in for DevExpress's WPF GridControl, a commercial control that no registry here serves.
// It is WPF's own DataGrid under the vendor's name, so the wrapper builds; it adds nothing.
namespace DevExpress.Xpf.Grid
{
    public class GridControl : System.Windows.Controls.DataGrid
    {
    }
}
