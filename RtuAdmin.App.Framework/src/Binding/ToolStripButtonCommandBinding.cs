namespace RtuAdmin.App.Framework.Binding
{
    using System;
    using System.Windows.Forms;
    using DotNetInterop;
    using Utilities;

    /// <summary>
    /// Keeps a tool strip button's Enabled state in step with the command and runs the command on
    /// click with a null parameter.
    /// </summary>
    public class ToolStripButtonCommandBinding : ICommandListener
    {
        private readonly ToolStripButton _button;
        private readonly IWinformCommand _command;
        private readonly IDispatcher _dispatcher;

        public ToolStripButtonCommandBinding(ToolStripButton button, IWinformCommand command, IDispatcher dispatcher)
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
