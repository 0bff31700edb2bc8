/*
 * A folder-picking workflow activity. Begin opens the dialog at the saved path and writes a
 * confirmed choice back to settings. It then copies the dialog's path into the shared
 * SelectedFolder and notifies the listener before returning.
 */
using System.Windows.Forms;
using NWorkflow = IxvoRio.NWorkflow;
using Zalnemex.Utilities.Logging;
using RtuAdmin.App.Framework.DotNetInterop;

namespace RtuAdmin.App.Framework.Workflows.Activities
{
    public class SelectFolderActivity : ISelectFolderActivity
    {
        private readonly IFolderBrowserDialog _browserDialog;
        private readonly ILogger _logger;
        private readonly SelectedFolder _selectedFolder;
        private readonly ISettings _settings;
        private WorkflowResult _result;


        public SelectFolderActivity(SelectedFolder selectedFolder, IFolderBrowserDialog browserDialog, ISettings settings, ILogger logger)
        {
            _selectedFolder = selectedFolder;
            _browserDialog = browserDialog;
            _settings = settings;
            _logger = logger.GetChild("SelectFolder");
            SyncRoot = new object();
        }

        /// <summary>
        /// Cancel and OnEvent do nothing; the modal dialog runs to its end.
        /// </summary>
        public void Cancel()
        {
        }

        public void OnEvent(object value)
        {
        }

        public object SyncRoot { get; private set; }

        public WorkflowResult End()
        {
            return _result;
        }

        public void Begin(NWorkflow.IActivityListener<WorkflowResult> listener)
        {
            // This pre-fills the dialog with the path saved by the last confirmed pick.
            _browserDialog.SelectedPath = _settings.PreviousServiceReportPath;
            DialogResult result = _browserDialog.ShowDialog();

            // Only OK saves, so a cancelled pick leaves the stored path unchanged.
            if (result == DialogResult.OK)
            {
                _settings.PreviousServiceReportPath = _browserDialog.SelectedPath;
                _settings.Save();
            }

            _result = result == DialogResult.OK ? WorkflowResult.Succeeded : WorkflowResult.Cancelled;
            // Path is copied even when the pick is cancelled, so callers should check End for
            // Succeeded before using it; any non-OK result maps to Cancelled.
            _selectedFolder.Path = _browserDialog.SelectedPath;

            _logger.Info("Selected folder: {0}, '{1}'.", _result, _selectedFolder.Path);
            listener.OnCompleted(this);
        }
    }
}
