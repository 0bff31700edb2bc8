/*
 * Two-valued answer that IViewListener.OnClosing gives about whether a view may close.
 */
namespace RtuAdmin.App.Framework.Presenters
{
    public enum CanClose
    {
        Yes,
        No
    }
}
