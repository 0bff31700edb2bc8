/*
 * A workflow activity that asks the user a question and finishes within Begin. Begin shows the box
 * through the dispatcher, stores the outcome, and notifies the listener before returning, so End
 * can be called from that callback.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using IxvoRio.NWorkflow;
using Zalnemex.Utilities.Logging;
using RtuAdmin.App.Utilities;

namespace RtuAdmin.App.Framework.Workflows.Activities
{
    /// <summary>
    /// Shows a message box and maps the button pressed to Granted or Denied.
    /// </summary>
    public class PromptUserActivity : IActivity<PermissionOutcome>
    {
        private readonly MessageBoxButtons _buttons;
        private readonly string _caption;
        private readonly IDispatcher _dispatcher;
        private readonly MessageBoxIcon _icon;
        private readonly ILogger _logger;
        private readonly string _message;
        private readonly IWin32Window _parent;
        private PermissionOutcome _outcome;

        public PromptUserActivity(string caption, string message, MessageBoxButtons buttons, MessageBoxIcon icon,
                                  IWin32Window parent, IDispatcher dispatcher, ILogger logger)
        {
            _buttons = buttons;
            _icon = icon;
            _parent = parent;
            _dispatcher = dispatcher;
            _caption = caption;
            _message = message;
            _logger = logger.GetChild("PromptUser");
            SyncRoot = new object();
        }

        public object SyncRoot { get; private set; }

        public void Begin(IActivityListener<PermissionOutcome> listener)
        {
            var result = DialogResult.None;
            // result is read right after Invoke, so this relies on Invoke running the lambda,
            // which writes the captured local, before it returns.
            _dispatcher.Invoke((Action) (() => { result = MessageBox.Show(_parent, _message, _caption, _buttons, _icon); }));

            // Only OK, Retry and Yes count as consent; any other result, including None, gives
            // Denied. For example, with YesNoCancel, pressing No gives Denied.
            var goodResults = new Dictionary<DialogResult, bool> {{DialogResult.OK, true}, {DialogResult.Retry, true}, {DialogResult.Yes, true}};
            _outcome = goodResults.ContainsKey(result) ? PermissionOutcome.Granted : PermissionOutcome.Denied;
            _logger.Info("Permission {0}.", _outcome);
            listener.OnCompleted(this);
        }

        /// <summary>
        /// A box already shown cannot be withdrawn; Cancel and OnEvent do nothing.
        /// </summary>
        public void Cancel()
        {
        }

        public PermissionOutcome End()
        {
            return _outcome;
        }

        public void OnEvent(object value)
        {
        }
    }
}
