using System.Windows.Forms;

namespace RtuAdmin.App.Utilities
{
    /// <summary>
    /// The window that owns dialogs and message boxes, with the dispatcher of its UI thread.
    /// </summary>
    public interface IOwningWindow : IWin32Window
    {
        IDispatcher Dispatcher { get; }

        bool InvokeRequired { get; }
    }
}
