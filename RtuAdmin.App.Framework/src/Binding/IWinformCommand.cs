/*
 * A command with a settable CanExecute state, registered command listeners, and execution with a
 * parameter.
 */
using RtuAdmin.App.Framework.DotNetInterop;

namespace RtuAdmin.App.Framework.Binding
{
    public interface IWinformCommand
    {
        bool CanExecute { get; set; }
        void AddListener(ICommandListener listener);
        void Execute(object parameter);
    }
}
