namespace RtuAdmin.App.Framework.Binding
{
    using System.Collections.Generic;
    using DotNetInterop;

    /// <summary>
    /// Base of the commands bound to WinForms controls. A command can run while it is enabled and
    /// not busy; listeners hear each change of that.
    /// </summary>
    public abstract class WinformCommandBase : IWinformCommand
    {
        private readonly List<ICommandListener> _listeners = new List<ICommandListener>();
        private bool _canExecute = true;
        private bool _isBusy;

        public bool CanExecute
        {
            get { return GetCanExecute(); }
            set
            {
                _canExecute = value;
                NotifyListeners();
            }
        }

        /// <summary>
        /// While busy the command cannot be run again.
        /// </summary>
        protected bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                _isBusy = value;
                NotifyListeners();
            }
        }

        public void AddListener(ICommandListener listener)
        {
            _listeners.Add(listener);
        }

        public abstract void Execute(object parameter);

        protected virtual bool GetCanExecute()
        {
            return _canExecute && !_isBusy;
        }

        protected void NotifyListeners()
        {
            var canExecute = CanExecute;
            foreach (var listener in _listeners.ToArray())
            {
                listener.CanExecute(canExecute);
            }
        }
    }
}
