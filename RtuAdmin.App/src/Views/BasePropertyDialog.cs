using System.Drawing;
using System.Windows.Forms;
using RtuAdmin.App.Framework.Security.RBAC;

namespace RtuAdmin.App.Views
{
    /// <summary>
    /// Base of the property dialogs: a tab control over OK and Cancel. In read-only mode the
    /// settings on the tabs can't be changed and OK only closes the dialog. Otherwise the OK
    /// handler sets DialogResult at its end, so a failed check keeps the dialog open (under Mono a
    /// button's own DialogResult closes the form before its handler runs).
    /// </summary>
    public class BasePropertyDialog : Form
    {
        protected TabControl tabControl;
        protected Button okButton;
        protected Button cancelButton;
        private bool _readOnlyMode;

        public BasePropertyDialog()
        {
            ClientSize = new Size(414, 458);
            tabControl = new TabControl {Location = new Point(10, 10), Size = new Size(394, 408), Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right};
            okButton = new Button {Text = "OK", Size = new Size(75, 23), Location = new Point(248, 426), Anchor = AnchorStyles.Bottom | AnchorStyles.Right};
            cancelButton = new Button {Text = "Cancel", DialogResult = DialogResult.Cancel, Size = new Size(75, 23), Location = new Point(329, 426), Anchor = AnchorStyles.Bottom | AnchorStyles.Right};
            Controls.Add(tabControl);
            Controls.Add(okButton);
            Controls.Add(cancelButton);
            AcceptButton = okButton;
            CancelButton = cancelButton;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
        }

        public BasePropertyDialog(IAccessControl accessController) : this()
        {
        }

        /// <summary>
        /// The button that accepts the dialog.
        /// </summary>
        protected virtual Button OkButton
        {
            get { return okButton; }
        }

        public bool ShowCancel
        {
            get { return cancelButton.Visible; }
            set
            {
                cancelButton.Visible = value;
                okButton.Location = value ? new Point(cancelButton.Left - 81, cancelButton.Top) : cancelButton.Location;
            }
        }

        /// <summary>
        /// The controls of every tab are disabled; OK closes without a change.
        /// </summary>
        public bool ReadOnlyMode
        {
            get { return _readOnlyMode; }
            set
            {
                _readOnlyMode = value;
                foreach (TabPage page in tabControl.TabPages)
                {
                    foreach (Control control in page.Controls)
                    {
                        control.Enabled = !value;
                    }
                }
                OkButton.DialogResult = value ? DialogResult.Cancel : DialogResult.None;
            }
        }
    }
}
