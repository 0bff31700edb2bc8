/*
 * A command run asynchronously that reports completion to a listener and can be cancelled.
 */
using RtuAdmin.App.Framework.DotNetInterop;

namespace RtuAdmin.App.Framework.Binding
{
    public interface IAsynchronousWinformCommand<T> : IWinformCommand
    {
        void Execute(ICommandExecuteListener<T> commandListener);
        void Cancel();
    }
}
