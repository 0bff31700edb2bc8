/*
 * Builds a four-step workflow. A gate activity runs first, then the main composite step, then
 * either the succeeded or the failed composite step. Gate Completed moves to main, and gate
 * Inconclusive exits Inconclusive. Main Completed goes to succeeded, main Aborted goes to failed,
 * and main Inconclusive exits Inconclusive. Any other result from any step exits Aborted. Every
 * result of the failed branch therefore ends as Aborted, and only a Completed result from the
 * succeeded branch yields Completed overall.
 */
using NDependencyInjection.interfaces;
using IxvoRio.NWorkflow;
using RtuAdmin.App.Framework;

namespace RtuAdmin.App.Framework.DataChannels.Workflows
{
    // Gate activity, Completed or Inconclusive after running once only
    public class GatedPrequisiteActivityWithPassFailWorkflowRules<TStartGateActivity, TMainActivity, TSucceeded, TFailed> : WorkflowRules<WorkflowResult>
        where TStartGateActivity : IActivity<WorkflowResult>
        where TMainActivity : IWorkflowRules<WorkflowResult>
        where TSucceeded : IWorkflowRules<WorkflowResult>
        where TFailed : IWorkflowRules<WorkflowResult>
    {
        /// <summary>
        /// The workflow name passed to the base is fixed, whatever type arguments are used.
        /// </summary>
        public GatedPrequisiteActivityWithPassFailWorkflowRules(ISystemDefinition system) : base("Service Report Upload", system)
        {
        }

        protected override void BuildWorkflow()
        {
            base.BuildWorkflow();

            // Entry goes straight to the gate step by name, so this string must match the name
            // given to AddStep below.
            OnBegin.EnterStep("_StartGateActivity");

            using (var startGateStep = AddStep<WorkflowResult>("_StartGateActivity"))
            {
                startGateStep.OnEntry.StartActivity<TStartGateActivity>();
                startGateStep
                    .OnResult(WorkflowResult.Completed).TransitionTo("_MainActivity");
                startGateStep
                    .OnResult(WorkflowResult.Inconclusive).Exit(WorkflowResult.Inconclusive);
                startGateStep
                    .OnAnyUnhandledResult.Exit(WorkflowResult.Aborted);
            }

            using (
                var mainStep =
                    AddCompositeStep<TMainActivity, WorkflowResult>("_MainActivity"))
            {
                mainStep
                    .OnResult(WorkflowResult.Completed).TransitionTo("_SucceededActivity");
                mainStep
                    .OnResult(WorkflowResult.Aborted).TransitionTo("_FailedActivity");
                mainStep
                    .OnResult(WorkflowResult.Inconclusive).Exit(WorkflowResult.Inconclusive);
                mainStep
                    .OnAnyUnhandledResult.Exit(WorkflowResult.Aborted);
            }

            // The succeeded and failed steps are registered as alternative flows, since any run
            // reaches at most one of them.
            using (Progress.AlternativeFlows)
            {
                using (var accepted = AddCompositeStep<TSucceeded, WorkflowResult>("_SucceededActivity"))
                {
                    accepted.OnResult(WorkflowResult.Completed).Exit(WorkflowResult.Completed);
                    accepted.OnAnyUnhandledResult.Exit(WorkflowResult.Aborted);
                }

                using (var rejected = AddCompositeStep<TFailed, WorkflowResult>("_FailedActivity"))
                {
                    rejected.OnAnyUnhandledResult.Exit(WorkflowResult.Aborted);
                }
            }
        }
    }
}
