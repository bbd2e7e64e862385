// Stands in for the ActiproSoftware.Windows.Controls.DataGrid namespace (WPF control suite, data grid part): plain stand-in.
namespace ActiproSoftware.Windows.Controls.DataGrid
{
    /// <summary>
    /// A data grid drawn in the application's theme: the WPF data grid, styled by the
    /// application's resources.
    /// </summary>
    public class ThemedDataGrid : System.Windows.Controls.DataGrid
    {
    }
}
