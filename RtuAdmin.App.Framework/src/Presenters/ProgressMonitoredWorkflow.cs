using System;
using System.Linq;
using IxvoRio.NWorkflow;
using NDependencyInjection.interfaces;
using RtuAdmin.App.Framework.Workflows.Activities;

namespace RtuAdmin.App.Framework.Presenters
{
    /// <summary>
    /// Runs the progress-monitored activity and ends with its result.
    /// </summary>
    public class ProgressMonitoredWorkflow : WorkflowRules<WorkflowResult>, IProgressMonitoredWorkflow
    {
        private readonly IProgressMonitoredActivity _activity;

        public ProgressMonitoredWorkflow(ISystemDefinition system, IProgressMonitoredActivity activity)
            : base("Progress monitored", system)
        {
            _activity = activity;
        }

        protected override void BuildWorkflow()
        {
            base.BuildWorkflow();
            OnBegin.EnterStep("MonitoredStep");
            using (var step = AddStep<WorkflowResult>("MonitoredStep"))
            {
                step.OnEntry.Start(_activity);
                // Each distinct result leaves the workflow with the same result; synonyms share a
                // value, so each value is mapped once.
                foreach (var result in Enum.GetValues(typeof(WorkflowResult)).Cast<WorkflowResult>().Distinct())
                {
                    step.OnResult(result).Exit(result);
                }
            }
        }
    }
}
