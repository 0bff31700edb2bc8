/*
 * Receives a view's lifecycle events of loaded, closing (answered with CanClose) and closed.
 */
namespace RtuAdmin.App.Framework.Presenters
{
    public interface IViewListener
    {
        void OnLoaded();
        CanClose OnClosing();
        void OnClosed();
    }
}
