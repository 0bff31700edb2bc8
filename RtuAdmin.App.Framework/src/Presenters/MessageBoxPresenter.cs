using System;
using System.Windows.Forms;
using RtuAdmin.App.Utilities;

namespace RtuAdmin.App.Framework.Presenters
{
    /// <summary>
    /// Shows a message box owned by the parent window, on the window's dispatcher.
    /// </summary>
    public class MessageBoxPresenter : IMessageBoxPresenter
    {
        private readonly IOwningWindow _parentView;

        public MessageBoxPresenter(IOwningWindow parentView)
        {
            _parentView = parentView;
        }

        public DialogResult Show(string message, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            var result = DialogResult.None;
            _parentView.Dispatcher.Invoke(new Action(() => { result = MessageBox.Show(_parentView, message, caption, buttons, icon); }));
            return result;
        }
    }
}
