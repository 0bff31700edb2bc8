/*
 * Wraps a workflow activity, fetched through IProxy<T>.Instance, so that a scoped progress
 * listener follows it. Begin records the outer listener and calls Run, which starts the monitor
 * and then begins the wrapped activity with this controller as its listener. The wrapped
 * activity's progress and completion calls come back here and are passed on to whichever monitor
 * is current, read under SyncRoot. End collects the wrapped result and stops the monitor, passing
 * this controller as the completed listener whose OnCompleted notifies the outer listener.
 */
using System;
using System.Threading;
using NWorkflow = IxvoRio.NWorkflow;
using IxvoRio.NWorkflow.ProgressMonitoring;
using Zalnemex.Utilities.Logging;
using RtuAdmin.App.Utilities;

namespace RtuAdmin.App.Framework.Workflows.Activities
{
    public class ProgressMonitoredActivityController<T> : IProgressMonitoredActivity where T : NWorkflow.IWorkflowRules<WorkflowResult>
    {
        private readonly IProxy<T> _activityBeingMonitored;
        private readonly ILogger _logger;
        private readonly IOwningWindow _parent;
        private NWorkflow.IActivityListener<WorkflowResult> _listener;
        private IScopedProgressListener _progressMonitor;
        private WorkflowResult _result;

        public ProgressMonitoredActivityController(IScopedProgressListener progressMonitor, IProxy<T> activityBeingMonitored,
                                                   IOwningWindow parent, ILogger logger)
        {
            _progressMonitor = progressMonitor;
            _activityBeingMonitored = activityBeingMonitored;
            _parent = parent;
            _logger = logger.GetChild("UI.Progress.Controller");
            SyncRoot = new object();
        }

        public object SyncRoot { get; private set; }

        void NWorkflow.IActivityListener<WorkflowResult>.OnCompleted(NWorkflow.IActivity<WorkflowResult> activity)
        {
            GetListener().OnCompleted(this);
        }

        void NWorkflow.IActivityListener<WorkflowResult>.OnProgress(IActivityProgress progress)
        {
            GetListener().OnProgress(progress);
        }

        void NWorkflow.IStepProgressListener.OnProgress(string stepName, IProgress progress)
        {
            GetListener().OnProgress(stepName, progress);
        }

        /// <summary>
        /// Passed to Stop as the completed listener; it tells the listener given to Begin that this
        /// activity is done.
        /// </summary>
        public void OnCompleted()
        {
            _listener.OnCompleted(this);
        }

        void NWorkflow.IActivity<WorkflowResult>.Begin(NWorkflow.IActivityListener<WorkflowResult> activityListener)
        {
            _listener = activityListener;
            // When InvokeRequired is true, Run executes inline on the calling thread. Otherwise a
            // named, above-normal-priority thread runs it, so Begin returns without waiting.
            if (_parent.InvokeRequired)
            {
                Run(null);
                return;
            }

            var thread = new Thread(Run) {Priority = ThreadPriority.AboveNormal, Name = "Monitored activity"};
            thread.Start();
        }

        void NWorkflow.IActivity.Cancel()
        {
            _activityBeingMonitored.Instance.Cancel();

            IScopedProgressListener listener;
            // The monitor is swapped under the lock so later callbacks reach the null listener,
            // and the old monitor is notified outside the lock.
            lock (SyncRoot)
            {
                listener = _progressMonitor;
                _progressMonitor = new NullScopedProgressListener();
            }

            listener.OnCompleted(this);
        }

        WorkflowResult NWorkflow.IActivity<WorkflowResult>.End()
        {
            // The wrapped End is called and the monitor stopped only while the cached result is
            // Unknown. After Cancel, Stop goes to the null listener.
            if (_result == WorkflowResult.Unknown)
            {
                _result = _activityBeingMonitored.Instance.End();
                _progressMonitor.Stop(this);
            }
            return _result;
        }

        private IScopedProgressListener GetListener()
        {
            lock (SyncRoot)
            {
                return _progressMonitor;
            }
        }

        /// <summary>
        /// The args parameter fits Thread's parameterized start. The monitor is started before the
        /// wrapped Begin, so it is running before any progress arrives.
        /// </summary>
        private void Run(object args)
        {
            _progressMonitor.Start(this);
            _activityBeingMonitored.Instance.Begin(this);
        }

        void NWorkflow.IActivity.OnEvent(object value)
        {
            _activityBeingMonitored.Instance.OnEvent(value);
        }
    }
}
