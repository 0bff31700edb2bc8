using IxvoRio.NWorkflow;
using IxvoRio.NWorkflow.ProgressMonitoring;
using RtuAdmin.App.Framework;
using ILogger = Zalnemex.Utilities.Logging.ILogger;

namespace RtuAdmin.App.Download
{
    /// <summary>
    /// Listens to a workflow nobody else waits on and writes its steps and its result to the log.
    /// </summary>
    public class AcitivityLogger : IActivityListener<WorkflowResult>
    {
        private readonly ILogger _logger;

        public AcitivityLogger(ILogger logger)
        {
            _logger = logger;
        }

        public void OnProgress(string stepName, IProgress progress)
        {
            _logger.Debug("Step '{0}'.", stepName);
        }

        public void OnProgress(IActivityProgress progress)
        {
            _logger.Debug("{0} ({1:0}%)", progress.Message, progress.Completed * 100);
        }

        public void OnCompleted(IActivity<WorkflowResult> activity)
        {
            _logger.Info("Workflow completed: {0}.", activity.End());
        }
    }
}
