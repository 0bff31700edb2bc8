/*
 * A completion listener that ignores the result it receives.
 */
namespace RtuAdmin.App.Framework.Workflows
{
    public class NullCompletedListener<T> : ICompletedListener<T>
    {
        public void OnCompleted(T result)
        {
        }
    }
}
