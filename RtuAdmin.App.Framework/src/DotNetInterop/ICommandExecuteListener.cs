/*
 * Contravariant listener given the command and whether it succeeded when execution completes.
 */
namespace RtuAdmin.App.Framework.DotNetInterop
{
    public interface ICommandExecuteListener<in T>
    {
        void OnCompleted(T command, bool succeeded);
    }
}
