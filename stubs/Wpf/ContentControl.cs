// Stand-in for WPF's System.Windows.Controls.ContentControl (PresentationFramework): only the type,
// since the unsecure-project command keeps a field of it. See Application.cs.
namespace System.Windows.Controls
{
    public class ContentControl
    {
    }
}
