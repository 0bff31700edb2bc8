/*
 * Begin starts the build-files activity with this object as its listener. When the activity calls
 * back OnCompleted, End retrieves its outcome. Success begins the download task, Cancelled ends
 * quietly and any other outcome logs a warning without starting the download. Progress callbacks
 * from both listener interfaces are ignored.
 */
using IxvoRio.NWorkflow;
using IxvoRio.NWorkflow.ProgressMonitoring;
using Zalnemex.Utilities.Logging;
using RtuAdmin.App.Downloading.Workflows.Updater.Activities;

namespace RtuAdmin.App.Download
{
    /// <summary>
    /// Builds the download files first and only starts the download task when the build succeeds.
    /// </summary>
    public class FirmwareDownloadAndUpdateTask : IActivityListener<Outcome>, IStepProgressListener
    {
        private readonly BuildFilesActivity _buildFilesActivity;
        private readonly DownloadAndUpdateTask _postBuildFilesTask;
        private readonly ILogger _logger;

        public FirmwareDownloadAndUpdateTask(BuildFilesActivity buildFilesActivity, DownloadAndUpdateTask postBuildFilesTask, ILogger logger)
        {
            _logger = logger;
            _buildFilesActivity = buildFilesActivity;
            _postBuildFilesTask = postBuildFilesTask;
        }

        public void Begin()
        {
            _buildFilesActivity.Begin(this);
        }

        void IActivityListener<Outcome>.OnCompleted(IActivity<Outcome> activity)
        {
            // End is read only here, after the activity has reported completion through this
            // listener.
            var buildFilesOutcome = _buildFilesActivity.End();
            if (buildFilesOutcome == Outcome.Success)
            {
                _postBuildFilesTask.Begin();
            }
            else if (buildFilesOutcome != Outcome.Cancelled)
            {
                _logger.Warn("There was a problem preparing the files for download.");
            }
        }

        void IStepProgressListener.OnProgress(string stepName, IProgress progress)
        {
        }

        void IActivityListener<Outcome>.OnProgress(IActivityProgress progress)
        {
        }
    }
}
