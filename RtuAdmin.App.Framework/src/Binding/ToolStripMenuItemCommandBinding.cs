/*
 * Binds a menu item to a command. A click is logged and runs the command with a parameter that the
 * supplied delegate produces at click time. CanExecute reports from the command toggle Enabled
 * through the dispatcher. A flag drops clicks that arrive while an earlier Execute is still
 * running.
 */
namespace RtuAdmin.App.Framework.Binding
{
    using System;
    using System.Windows.Forms;
    using DotNetInterop;
    using global::Zalnemex.Utilities.Logging;
    using Utilities;

    public class ToolStripMenuItemCommandBinding : ICommandListener
    {
        private readonly Func<object> _executeParameter;
        private readonly IWinformCommand _command;
        private readonly IDispatcher _dispatcher;
        private readonly ILogger _logger;
        private readonly ToolStripMenuItem _menuItem;
        private bool _running;

        public ToolStripMenuItemCommandBinding(ToolStripMenuItem menuItem, IWinformCommand command,
                                               Func<object> executeParameter,
                                               IDispatcher dispatcher, ILogger logger)
        {
            _menuItem = menuItem;
            _command = command;
            _executeParameter = executeParameter;
            _dispatcher = dispatcher;
            _logger = logger;

            _command.AddListener(this);
            _menuItem.Click += OnClick;
        }

        public void CanExecute(bool canExecute)
        {
            _dispatcher.Invoke((Action) (() => _menuItem.Enabled = canExecute));
        }

        /// <summary>
        /// _running is set only around the synchronous Execute. A second click delivered during it,
        /// for example by a nested message loop, is logged but not run a second time.
        /// </summary>
        private void OnClick(object sender, EventArgs e)
        {
            _logger.Info("Menu item '{0}' clicked.", _menuItem.Text);
            if (!_running)
            {
                _running = true;
                _command.Execute(_executeParameter());
                _running = false;
            }
        }
    }
}
