/*
 * Calls a function outside the runner's lock and then sets its value as the step result. This
 * happens only when the step that was current before the call is still current afterwards, checked
 * under the lock; otherwise the value is discarded.
 */
using System;

namespace IxvoRio.NWorkflow.Steps.Gates
{
    public class SynchronousFunctionGate<TResult, TStepResult>
    {
        private readonly Func<TStepResult> _func;

        public SynchronousFunctionGate(Func<TStepResult> func)
        {
            _func = func;
        }

        public void Invoke(IWorkflowRunner<TResult> workflowRunner)
        {
            var step = workflowRunner.CurrentStep;
            var result = _func();
            lock (workflowRunner.SyncRoot)
            {
                if (ReferenceEquals(step, workflowRunner.CurrentStep))
                {
                    step.SetResult(result);
                }
            }
        }
    }
}
