/*
 * Adapts delegates that take ITask or ITask<T> into methods that take Task or Task<T>, so they can
 * serve as continuations. Each call wraps the incoming task in a new TaskInterop before invoking
 * the stored delegate.
 */
using System;
using System.Threading.Tasks;

namespace RtuAdmin.App.Framework.DotNetInterop {
    public class ContinuationActionAdapter<T>
    {
        private readonly Action<ITask<T>> _inner;

        public ContinuationActionAdapter(Action<ITask<T>> inner)
        {
            _inner = inner;
        }

        public void ContinuationAction(Task<T> task)
        {
            _inner(new TaskInterop<T>(task));
        }
    }

    public class ContinuationActionAdapter
    {
        private readonly Action<ITask> _inner;

        public ContinuationActionAdapter(Action<ITask> inner)
        {
            _inner = inner;
        }

        public void ContinuationAction(Task task)
        {
            _inner(new TaskInterop(task));
        }
    }
}
