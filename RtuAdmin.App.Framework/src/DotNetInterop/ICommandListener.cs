/*
 * Receives a command's current ability to execute.
 */
namespace RtuAdmin.App.Framework.DotNetInterop
{
    public interface ICommandListener
    {
        void CanExecute(bool canExecute);
    }
}
