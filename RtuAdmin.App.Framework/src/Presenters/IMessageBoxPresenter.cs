/*
 * Abstraction over a Windows Forms message box that takes message, caption, buttons and icon and
 * returns a DialogResult.
 */
using System.Windows.Forms;

namespace RtuAdmin.App.Framework.Presenters
{
    public interface IMessageBoxPresenter
    {
        DialogResult Show(string message, string caption, MessageBoxButtons buttons, MessageBoxIcon icon);
    }
}
