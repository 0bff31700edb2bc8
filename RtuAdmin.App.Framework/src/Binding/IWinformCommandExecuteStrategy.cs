/*
 * Hooks an implementer runs before and after a command executes.
 */
namespace RtuAdmin.App.Framework.Binding
{
    public interface IWinformCommandExecuteStrategy
    {
        void OnPreExecute(IWinformCommand commmand);
        void OnPostExecute(IWinformCommand command);
    }
}
