/*
 * Ties a WinForms button to a command in both directions. A click runs the command with a null
 * parameter, and each CanExecute report from the command enables or disables the button through
 * the dispatcher instead of on the reporting caller's thread. The constructor makes both links at
 * once, and nothing here removes them.
 */
namespace RtuAdmin.App.Framework.Binding
{
    using System;
    using System.Windows.Forms;
    using DotNetInterop;
    using Utilities;

    public class ButtonCommandBinding : ICommandListener
    {
        private readonly Button _button;
        private readonly IWinformCommand _command;
        private readonly IDispatcher _dispatcher;

        public ButtonCommandBinding(Button button, IWinformCommand command, IDispatcher dispatcher)
        {
            _button = button;
            _command = command;
            _dispatcher = dispatcher;

            _command.AddListener(this);
            _button.Click += OnClick;
        }

        public void CanExecute(bool canExecute)
        {
            _dispatcher.Invoke((Action) (() => { _button.Enabled = canExecute; }));
        }

        private void OnClick(object sender, EventArgs e)
        {
            _command.Execute(null);
        }
    }
}
