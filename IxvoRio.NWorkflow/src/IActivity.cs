/*
 * A cancellable activity that takes events, and a generic form adding Begin with a listener and
 * End returning its typed result.
 */
namespace IxvoRio.NWorkflow
{
    public interface IActivity
    {
        object SyncRoot { get; }
        void Cancel();
        void OnEvent(object value);
    }

    public interface IActivity<T> : IActivity
    {
        T End();
        void Begin(IActivityListener<T> listener);
    }
}
