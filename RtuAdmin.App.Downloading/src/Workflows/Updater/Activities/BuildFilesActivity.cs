/*
 * Asks an IDownloadFilesBuilder for the files of a download job and turns its answer into
 * FileOnDisk entries in the shared DownloadJobDescriptor. Begin clears the job's list and starts
 * the builder, passing this activity as its completion listener. The builder's OnCompleted
 * callback gathers the files, merges the progress flag into the job, settles and reports the
 * outcome, and notifies the workflow listener. End then returns that outcome. Builder errors are
 * shown to the user in a message box and end as Rejected.
 */
using System;
using Zalnemex.Utilities.Logging;
using RtuAdmin.App.Downloading.IoC;
using RtuAdmin.App.Downloading.Workflows;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Framework.ModelLayer;
using RtuAdmin.App.Framework.Models;
using RtuAdmin.App.Utilities;
using RtuAdmin.App.Framework.Files;

using IxvoRio.NWorkflow;

using WinForms = System.Windows.Forms;




namespace RtuAdmin.App.Downloading.Workflows.Updater.Activities
{
    public class BuildFilesActivity : IActivity<Outcome>, ICompletedListener
    {
        private readonly DownloadJobDescriptor _downloadJobDescriptor;
        private readonly IOwningWindow _parent;
        private readonly IDownloadFilesBuilder _filesBuilder;
        private readonly HostInfo _hostInfo;
        private readonly ILogger _logger;
        private IActivityListener<Outcome> _listener;
        private IWorkflowReportListener _reportListener;
        /// <summary>
        /// Holds the decided outcome; GatherFiles and OnCompleted use the builder's results only
        /// while this still equals Outcome.InProgress.
        /// </summary>
        private Outcome _result;




        public BuildFilesActivity(IDownloadFilesBuilder filesBuilder, HostInfo hostInfo, ILogger logger, IWorkflowReportListener reportListener, DownloadJobDescriptor downloadJobDescriptor, IOwningWindow parent)
        {
            _filesBuilder = filesBuilder;
            _hostInfo = hostInfo;
            _logger = logger;
            _reportListener = reportListener;
            _downloadJobDescriptor = downloadJobDescriptor;
            _parent = parent;
            SyncRoot = new object();
        }




        #region IActivity<Outcome> Members

        public void Begin(IActivityListener<Outcome> listener)
        {
            _listener = listener;
            GetFilesToDownload();
        }

        /// <summary>
        /// Swaps in null listeners, so a completion arriving after cancellation reports and
        /// notifies nothing.
        /// </summary>
        public void Cancel()
        {
            _reportListener = new NullReportListener();
            _listener = new NullActivityListener<Outcome>();
        }

        public Outcome End()
        {
            return _result;
        }

        public void OnEvent(object value)
        {
        }

        public object SyncRoot { get; private set; }

        #endregion

        private void GetFilesToDownload()
        {
            // Cleared first so that a repeated run does not keep files from an earlier run.
            _downloadJobDescriptor.Files.Clear();

            try
            {
                _filesBuilder.GetFiles(this);
            }
            catch (Exception ex)
            {
                _logger.ErrorException("Exception while getting files to download.", ex);
                // If the builder still calls OnCompleted afterwards, GatherFiles returns early and
                // the generic "contact support" failure is reported.
                _result = Outcome.Failure;
            }
        }

        #region ICompletedListener Members

        void ICompletedListener.OnCompleted()
        {
            GatherFiles();

            // Because of &=, a builder without progress turns progress off for the job, so
            // InnerDownloadFirmwareFilesWorkFlow picks MonitorUpdaterWithoutFeedbackWorkFlow for
            // the last file.
            _downloadJobDescriptor.ProgressAvailable &= _filesBuilder.ProgressAvailable;

            if (_result == Outcome.InProgress)
            {

                if (_filesBuilder.Error)
                {
                    _result = Outcome.Failure;

                    _reportListener.Report(new WorkflowReport
                        {
                            Outcome = Outcome.Failure,
                            Message = _filesBuilder.ErrorMessage
                        });
                }
                else if (_filesBuilder.Files == null)
                {
                    // No error but no file list gives Rejected, with no report.
                    _result = Outcome.Rejected;
                }
                else
                {
                    _result = Outcome.Success;
                }

                if (_filesBuilder.Error)
                {
                    _logger.Error(_filesBuilder.ErrorMessage);
                }
            }
            else if (_result != Outcome.Rejected)
            {
                _reportListener.Report(new WorkflowReport
                {
                    Outcome = Outcome.Failure,
                    Message = "An error occurred while preparing files for download.\nPlease contact support."
                });
            }

            // Reached on every completion path; after Cancel this is a null listener.
            _listener.OnCompleted(this);
        }

        #endregion

        private void GatherFiles()
        {
            if (_result != Outcome.InProgress)
            {
                return;

            }

            if (_filesBuilder.Error)
            {
                // Shows the builder's error message on the owning window's dispatcher, then
                // rejects the job without gathering any files.
                _parent.Dispatcher.Invoke(
                   () => WinForms.MessageBox.Show(_parent, _filesBuilder.ErrorMessage, "Error", WinForms.MessageBoxButtons.OK, WinForms.MessageBoxIcon.Error));
                _result = Outcome.Rejected;
                return;
            }

            // A non-empty FileErr is handled the same way as Error.
            if(!string.IsNullOrEmpty(_filesBuilder.FileErr))
            {
                _parent.Dispatcher.Invoke(
                   () => WinForms.MessageBox.Show(_parent, _filesBuilder.FileErr, "Error", WinForms.MessageBoxButtons.OK, WinForms.MessageBoxIcon.Error));
                _result = Outcome.Rejected;
                return;
            }

            if (_filesBuilder.Files != null)
            {
                for (int i = 0; i < _filesBuilder.Files.Count; i++)
                {
                    var downloadFile = _filesBuilder.Files[i];
                    var file = downloadFile.FileName;
                    // Each path is the host's firmware download folder combined with the builder's
                    // file name; Path.Combine returns the name unchanged if it is an absolute
                    // path.
                    var path = _hostInfo.FirmwareDownloadFiles;
                    path = System.IO.Path.Combine(path, file);
                    // Fallback descriptions: a single undescribed file is "file"; among three, the
                    // second becomes "file 2". These later become step names such as "_Downloading
                    // file 2".
                    var fileDescription = !string.IsNullOrEmpty(downloadFile.Description)
                                         ? downloadFile.Description
                                         : _filesBuilder.Files.Count == 1
                                               ? "file"
                                               : $"file {i + 1}";
                    _downloadJobDescriptor.Files.Add(
                        new FileOnDisk(path, fileDescription));
                }
            }
        }
    }
}
