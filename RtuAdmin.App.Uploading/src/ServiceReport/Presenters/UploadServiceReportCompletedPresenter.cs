/*
 * Presents the end of the service report upload. Start keeps the workflow's listener and shows the
 * completion view, OnLoaded fills in the saved report's path, and OnClosed reports Pass back to
 * the workflow. Both commands close the view, and the view-report command then starts a process on
 * the saved file's path.
 */
using System.Diagnostics;
using IxvoRio.NWorkflow;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Framework.Binding;
using RtuAdmin.App.Framework.DataChannels.Workflows;
using RtuAdmin.App.Framework.Presenters;
using RtuAdmin.App.Utilities;

namespace RtuAdmin.App.Uploading.ServiceReport.Presenters
{
    internal class UploadServiceReportCompletedPresenter : IUploadServiceReportCompletedPresenter, IViewListener
    {
        private readonly DelegatingWinFormsCommand _closeCommand;
        private readonly IOwningWindow _parent;
        private readonly IReportFile _reportFile;
        private readonly DelegatingWinFormsCommand _viewReportCommand;
        /// <summary>
        /// Guards the swap of _view in Close.
        /// </summary>
        private readonly object _syncRoot = new object();
        private IActivityListener<WorkflowResult> _listener;
        /// <summary>
        /// Not readonly because Close replaces it with a NullUploadCompletedView.
        /// </summary>
        private IUploadCompletedView _view;

        public UploadServiceReportCompletedPresenter(IUploadCompletedView view, IOwningWindow parent, IReportFile reportFile)
        {
            _view = view;
            _parent = parent;
            _reportFile = reportFile;

            _viewReportCommand = new DelegatingWinFormsCommand(ViewReport, null);
            _closeCommand = new DelegatingWinFormsCommand(Close, null);
        }

        /// <summary>
        /// Requires the report's File to be a FileOnDisk; any other IFile makes the cast throw
        /// InvalidCastException.
        /// </summary>
        private string FilePath => ((RtuAdmin.App.Framework.Files.FileOnDisk) _reportFile.File).Path;

        #region IUploadServiceReportCompletedPresenter Members

        public IWinformCommand ViewReportCommand => _viewReportCommand;

        public IWinformCommand CloseCommand => _closeCommand;

        public void Start(IActivityListener<WorkflowResult> listener)
        {
            // Stored before the view is shown because OnClosed reports through it.
            _listener = listener;
            _view.SetListeners(this);
            _view.ShowView(_parent);
        }

        #endregion

        #region IViewListener Members

        public CanClose OnClosing()
        {
            return CanClose.Yes;
        }

        public void OnClosed()
        {
            // However the view was closed, the workflow receives a NullActivity built with
            // WorkflowResult.Pass.
            _listener.OnCompleted(new NullActivity<WorkflowResult>(WorkflowResult.Pass));
        }

        void IViewListener.OnLoaded()
        {
            // The path goes on its own line after a blank line, indented by two spaces.
            _view.Message = string.Format("The service report has been created and saved at:\r\n\r\n  {0}\r\n", FilePath);
        }

        #endregion

        /// <summary>
        /// Closes the view but does not send a result to the listening workflow.
        /// </summary>
        private void Close(object parameter)
        {
            IUploadCompletedView view;
            // Swapping under the lock means only the first caller gets the real view; later calls
            // close the null view, which does nothing.
            lock (_syncRoot)
            {
                view = _view;
                _view = new NullUploadCompletedView();
            }
            // Both commands are disabled so neither can run again.
            _viewReportCommand.CanExecute = false;
            _closeCommand.CanExecute = false;
            // The real view is closed outside the lock.
            view.Close();
        }

        private void ViewReport(object parameter)
        {
            Close(parameter);
            // The view is closed first, and the report is then opened from the same FilePath shown
            // in the message.
            Process.Start(FilePath);
        }
    }
}
