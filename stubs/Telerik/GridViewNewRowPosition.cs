// Stand-in for the Telerik RadGridView enum (Telerik UI for WPF is commercial and served by no
// registry here): only the names the code uses. Compiled into RtuAdmin.
namespace Telerik.Windows.Controls.GridView
{
    /// <summary>
    /// Where a grid shows its row for adding a new item.
    /// </summary>
    public enum GridViewNewRowPosition
    {
        None,
        Top
    }
}
