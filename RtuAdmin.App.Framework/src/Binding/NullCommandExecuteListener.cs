/*
 * Implements the command-execute listener as a no-op that ignores every completion notification.
 */
using RtuAdmin.App.Framework.DotNetInterop;

namespace RtuAdmin.App.Framework.Binding
{
    public class NullCommandExecuteListener<T> : ICommandExecuteListener<T>
    {
        public void OnCompleted(T command, bool succeeded)
        {
        }
    }
}
