using System;
using NDependencyInjection.interfaces;
using Zalnemex.Utilities.Logging;
using IxvoRio.NWorkflow;

namespace RtuAdmin.App.Downloading.Workflows.Updater
{
    public class MonitorUpdaterWithoutFeedbackWorkFlow : WorkflowRules<Outcome>
    {
        private const string _NotifyCompleted = "_NotifyCompleted";

        private readonly ILogger _logger;

        public MonitorUpdaterWithoutFeedbackWorkFlow(ISystemDefinition system, ILogger logger)
            : base("Monitor updater", system)
        {
            _logger = logger;
        }

        protected override void BuildWorkflow()
        {
            base.BuildWorkflow();

            OnBegin.EnterStep(_NotifyCompleted);

            using (var step = AddStep<Outcome>(_NotifyCompleted))
            {
                step.OnEntry.StartTimer(TimeSpan.FromSeconds(0.1));
                // The parent run workflow maps Cancelled straight to its own Cancelled exit, so
                // the update is not reported as a success.
                step.OnTimeout.Exit(Outcome.Cancelled);
            }
        }
    }
}
