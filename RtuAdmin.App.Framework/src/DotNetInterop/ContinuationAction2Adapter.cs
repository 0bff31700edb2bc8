/*
 * Wraps an Action<ITask, object> as a Task-and-state continuation, handing it each task wrapped in
 * a new TaskInterop.
 */
using System;
using System.Threading.Tasks;

namespace RtuAdmin.App.Framework.DotNetInterop {
    public class ContinuationAction2Adapter
    {
        private readonly Action<ITask, object> _inner;

        public ContinuationAction2Adapter(Action<ITask, object> inner)
        {
            _inner = inner;
        }

        public void ContinuationAction(Task task, object arg)
        {
            _inner(new TaskInterop(task), arg);
        }
    }
}
