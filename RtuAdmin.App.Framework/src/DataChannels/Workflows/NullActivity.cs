/*
 * Stands for an activity that finishes at once: Begin reports completion to the listener
 * synchronously, End returns the value given to the constructor, and Cancel and OnEvent do
 * nothing.
 */
using IxvoRio.NWorkflow;

namespace RtuAdmin.App.Framework.DataChannels.Workflows
{
    public class NullActivity<T> : IActivity<T>
    {
        private readonly T _result;

        public NullActivity(T result)
        {
            _result = result;
            SyncRoot = new object();
        }

        public void Begin(IActivityListener<T> listener)
        {
            listener.OnCompleted(this);
        }

        public void Cancel()
        {
        }

        public T End()
        {
            return _result;
        }

        public void OnEvent(object value)
        {
        }

        public object SyncRoot { get; private set; }
    }
}
