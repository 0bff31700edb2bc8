/*
 * ICommandListener that ignores every CanExecute notification it receives.
 */
namespace RtuAdmin.App.Framework.DotNetInterop
{
    public class NullCommandListener : ICommandListener
    {
        public void CanExecute(bool canExecute) {}
    }
}
