/*
 * A completion listener whose OnCompleted does nothing.
 */
namespace RtuAdmin.App.Framework.Workflows
{
    public class NullCompletedListenerSimple : ICompletedListener
    {
        public void OnCompleted()
        {
        }
    }
}
