/*
 * A workflow yielding a T, with a progress view, its result and event firing, plus builders that
 * return a wrapped workflow.
 */
namespace IxvoRio.NWorkflow
{
    public interface IWorkflow<T> : IActivity<T>
    {
        ProgressMonitoring.IProgress Progress { get; }
        T Result { get; }
        void FireEvent(object eventValue);
        IWorkflow<T> DecorateWith(IActivity<T> activity, IActivityListener<T> listener);
        IWorkflow<T> AddPrecondition<TCondition>(IActivity<TCondition> activity, TCondition grantValue, T onDeniedValue);
    }
}
