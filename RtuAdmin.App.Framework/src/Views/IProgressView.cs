using System.Windows.Forms;
using Zalnemex.Utilities.Logging;
using RtuAdmin.App.Framework.Presenters;
using RtuAdmin.App.Utilities;

namespace RtuAdmin.App.Framework.Views
{
    /// <summary>
    /// The progress view displays the progress of an on going operation that will
    /// run over time, notify its progress and completion. The view is closed or
    /// changed automatically by the progress presenter unless auto-closing is
    /// disabled.
    /// </summary>
    public interface IProgressView : IOwningWindow, IWin32Window
    {
        void Close();
        /// <summary>
        /// Shows the errors and stops the view from closing by itself.
        /// </summary>
        void IndicateError(string errors);
        void SetCaption(string text);
        void SetListeners(IViewListener listener);
        void SetProgress(double percentage);
        /// <summary>
        /// For work whose length is not known, so no percentage is shown.
        /// </summary>
        void SetProgressBarToMarqueeStyle();
        void SetStatusText(string text);
        /// <summary>
        /// Lets the user close the view, for example after an error.
        /// </summary>
        void ShowOkButton();

        /// <summary>
        /// The logger is handed in to record what happens while the view is open.
        /// </summary>
        void ShowView(IOwningWindow parent, ILogger logger);
    }
}
