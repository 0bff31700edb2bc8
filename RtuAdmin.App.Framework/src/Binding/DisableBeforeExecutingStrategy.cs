namespace RtuAdmin.App.Framework.Binding
{
    /// <summary>
    /// Disables a command before it runs, so a second click cannot start it again; whoever owns
    /// the command enables it again.
    /// </summary>
    public class DisableBeforeExecutingStrategy : IWinformCommandExecuteStrategy
    {
        public void OnPreExecute(IWinformCommand commmand)
        {
            commmand.CanExecute = false;
        }

        public void OnPostExecute(IWinformCommand command)
        {
        }
    }
}
