/*
 * Completion callbacks, one without a result and one with a result of type T.
 */
namespace RtuAdmin.App.Framework
{
    public interface ICompletedListener
    {
        void OnCompleted();
    }

    public interface ICompletedListener<in T>
    {
        void OnCompleted(T result);
    }
}
