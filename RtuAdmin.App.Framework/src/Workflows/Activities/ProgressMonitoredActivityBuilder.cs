using NDependencyInjection.interfaces;
using RtuAdmin.App.Framework.Presenters;
using RtuAdmin.App.Framework.Views;
using RtuAdmin.App.Utilities;
using Zalnemex.Utilities.Logging;
using NWorkflow = IxvoRio.NWorkflow;

namespace RtuAdmin.App.Framework.Workflows.Activities
{
    /// <summary>
    /// Builds a subsystem providing the workflow rules T run as a progress-monitored activity,
    /// shown in a progress view under the strategy TStrategy.
    /// </summary>
    public class ProgressMonitoredActivityBuilder<T, TStrategy> : ISubsystemBuilder
        where T : NWorkflow.IWorkflowRules<WorkflowResult>
        where TStrategy : IProgressPresenterStrategy
    {
        private readonly string _activityName;
        private readonly ILogger _logger;
        private readonly string _protocolName;

        public ProgressMonitoredActivityBuilder(string activityName, string protocolName, ILogger logger)
        {
            _activityName = activityName;
            _protocolName = protocolName;
            _logger = logger;
        }

        public void Build(ISystemDefinition system)
        {
            var caption = string.IsNullOrEmpty(_protocolName) ? _activityName : string.Format("{0} - {1}", _activityName, _protocolName);
            var presenter = new ProgressPresenter(system.Get<IOwningWindow>, () => new TransactionProgressView(),
                system.Get<IProgressPresenterStrategy>, caption, _logger);
            system.HasInstance(presenter).Provides<IScopedProgressListener>().Provides<IProgressPresenter>();
            system.HasSingleton<TStrategy>().Provides<IProgressPresenterStrategy>();
            system.HasInstance(new WorkflowActivitySingleton<T>(system, _activityName)).Provides<IProxy<T>>();
            system.HasSingleton<ProgressMonitoredActivityController<T>>().Provides<IProgressMonitoredActivity>();
        }
    }
}
