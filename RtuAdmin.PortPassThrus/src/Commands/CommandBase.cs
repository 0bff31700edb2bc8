using System;

namespace RtuAdmin.PortPassThrus.Commands
{
    /// <summary>
    /// The CanExecute half of the pass-through commands: the value last given to
    /// OnCanExecuteChange, with CanExecuteChanged raised when it changes.
    /// </summary>
    public abstract class CommandBase
    {
        private bool _canExecute;

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return _canExecute;
        }

        protected void OnCanExecuteChange(bool canExecute)
        {
            if (canExecute == _canExecute)
            {
                return;
            }
            _canExecute = canExecute;
            var handler = CanExecuteChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
