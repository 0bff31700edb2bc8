/*
 * Monitors an updater that sends no feedback. It enters its single step at once, waits a tenth of
 * a second, then exits with Outcome.Unknown, since nothing can be observed.
 */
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
                // The step starts no activity and handles only its timeout, so this timer is the
                // step's only way out.
                step.OnEntry.StartTimer(TimeSpan.FromSeconds(0.1));
                // With no feedback the outcome cannot be confirmed: the parent run workflow counts
                // Unknown as success.
                step.OnTimeout.Exit(Outcome.Unknown);
            }
        }
    }
}
