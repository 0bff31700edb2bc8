// Stand-in for the Telerik UI for WPF theme type (commercial, served by no registry here): the view
// options only hold the current one. Compiled into RtuAdmin.
namespace Telerik.Windows.Controls
{
    public class Theme
    {
    }
}
