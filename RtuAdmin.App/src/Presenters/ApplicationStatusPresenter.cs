/*
 * Forwards status text updates to the main view, setting the given message or clearing it, with no
 * formatting or state of its own.
 */
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.App.Presenters
{
    public class ApplicationStatusPresenter
    {
        private readonly ILogger _logger;
        private readonly IMainView _view;

        public ApplicationStatusPresenter(IMainView view, ILogger logger)
        {
            _view = view;
            _logger = logger;
        }
        public void SetStatusText(string message)
        {
            _view.SetStatusText(message);
        }

        public void ClearStatusText()
        {
            _view.ClearStatusText();
        }

    }
}
