namespace RtuAdmin.App.Framework.Binding
{
    using System;
    using System.Windows.Input;

    /// <summary>
    /// A command that runs the given action; it can always run.
    /// </summary>
    public class DelegatingCommand : ICommand
    {
        private readonly Action<object> _execute;

        public DelegatingCommand(Action<object> execute)
        {
            _execute = execute;
        }

        public event EventHandler CanExecuteChanged
        {
            add { }
            remove { }
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            _execute(parameter);
        }
    }
}
