/*
 * Registers the pieces of a workflow whose progress is monitored and whose errors the user must
 * acknowledge. The nested builder gets rules T and UserAcknowledgesErrorProgressPresenterStrategy,
 * and passes on the activity name, protocol name and logger given to the constructor.
 * ProgressMonitoredWorkflow is then exposed as a singleton IProgressMonitoredWorkflow.
 */
using NDependencyInjection.interfaces;
using IxvoRio.NWorkflow;
using Zalnemex.Utilities.Logging;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Framework.Presenters;
using RtuAdmin.App.Framework.Workflows.Activities;

namespace RtuAdmin.App.Uploading
{
    public class ProgressMonitoredUserAcknowledgesErrorWorkflowBuilder<T> : ISubsystemBuilder
        where T : IWorkflowRules<WorkflowResult>
    {
        private readonly string _activityName;
        private readonly ILogger _logger;
        private readonly string _protocolName;


        public ProgressMonitoredUserAcknowledgesErrorWorkflowBuilder(string activityName, string protocolName, ILogger logger)
        {
            _activityName = activityName;
            _protocolName = protocolName;
            _logger = logger;
        }


        public void Build(ISystemDefinition system)
        {
            // The system registers itself, so types built in it that take an ISystemDefinition can
            // receive it.
            system.HasInstance(system).Provides<ISystemDefinition>();

            system.HasSubsystem(new ProgressMonitoredActivityBuilder<T, UserAcknowledgesErrorProgressPresenterStrategy>(
                _activityName,
                _protocolName,
                _logger)).Provides<IProgressMonitoredActivity>();

            system.HasSingleton<ProgressMonitoredWorkflow>().Provides<IProgressMonitoredWorkflow>();
        }
    }
}
