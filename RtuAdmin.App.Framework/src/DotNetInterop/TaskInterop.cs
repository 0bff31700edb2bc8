using System.Threading.Tasks;

namespace RtuAdmin.App.Framework.DotNetInterop
{
    /// <summary>
    /// Wraps a Task as an ITask.
    /// </summary>
    public class TaskInterop : ITask
    {
        private readonly Task _inner;

        public TaskInterop(Task inner)
        {
            _inner = inner;
        }
    }

    /// <summary>
    /// Wraps a Task with a result as an ITask.
    /// </summary>
    public class TaskInterop<T> : ITask<T>
    {
        private readonly Task<T> _inner;

        public TaskInterop(Task<T> inner)
        {
            _inner = inner;
        }
    }
}
