namespace RtuAdmin.App.Framework.Binding
{
    using System;

    /// <summary>
    /// A WinForms command that runs the given action, with an optional strategy around it.
    /// </summary>
    public class DelegatingWinFormsCommand : WinformCommandBase
    {
        private readonly Action<object> _execute;
        private readonly IWinformCommandExecuteStrategy _strategy;

        public DelegatingWinFormsCommand(Action<object> execute, IWinformCommandExecuteStrategy strategy = null)
        {
            _execute = execute;
            _strategy = strategy;
        }

        public override void Execute(object parameter)
        {
            if (_strategy != null)
            {
                _strategy.OnPreExecute(this);
            }
            try
            {
                _execute(parameter);
            }
            finally
            {
                if (_strategy != null)
                {
                    _strategy.OnPostExecute(this);
                }
            }
        }
    }
}
