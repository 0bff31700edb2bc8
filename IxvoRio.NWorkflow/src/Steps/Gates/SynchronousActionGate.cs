/*
 * Runs a synchronous action for a step, then runs a follow-up callback only if the workflow is
 * still on the step that was current before the action. A transition made during the action
 * therefore suppresses the follow-up.
 */
using System;

namespace IxvoRio.NWorkflow.Steps.Gates
{
    public class SynchronousActionGate<TResult>
    {
        private readonly Action _action;
        /// <summary>
        /// This starts as a no-op. AddOnReturnAction replaces it rather than adding to it, so only
        /// the last callback set will run.
        /// </summary>
        private Action _onReturnAction;

        public SynchronousActionGate(Action action)
        {
            _action = action;
            _onReturnAction = NullMethod;
        }

        public void Invoke(IWorkflowRunner<TResult> workflowRunner)
        {
            var step = workflowRunner.CurrentStep;
            // The action runs outside the runner's lock. Only the step comparison and the
            // follow-up are locked.
            _action();
            lock (workflowRunner.SyncRoot)
            {
                if (ReferenceEquals(step, workflowRunner.CurrentStep))
                {
                    _onReturnAction();
                }
            }
        }

        public void AddOnReturnAction(Action action)
        {
            _onReturnAction = action;
        }

        private void NullMethod()
        {
        }
    }
}
