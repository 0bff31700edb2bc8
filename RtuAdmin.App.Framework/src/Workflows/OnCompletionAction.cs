/*
 * Adapts an Action<T> to a completion listener by passing each completion result to that action. A
 * null action fails only when completion fires.
 */
using System;

namespace RtuAdmin.App.Framework.Workflows
{
    public class OnCompletionAction<T> : ICompletedListener<T>
    {
        private readonly Action<T> _action;

        public OnCompletionAction(Action<T> action)
        {
            _action = action;
        }

        public void OnCompleted(T result)
        {
            _action(result);
        }
    }
}
