using System.Drawing;
using System.Windows.Forms;

namespace RtuAdmin.App
{
    /// <summary>
    /// Asks for the user name and password of a secured project.
    /// </summary>
    public class LoginForm : Form
    {
        private readonly TextBox _userNameTextBox;
        private readonly TextBox _passwordTextBox;

        public LoginForm(string userName)
        {
            Text = "Log On";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(300, 110);

            Controls.Add(new Label {Text = "User name:", Location = new Point(10, 14), AutoSize = true});
            _userNameTextBox = new TextBox {Location = new Point(90, 10), Width = 200, Text = userName ?? ""};
            Controls.Add(new Label {Text = "Password:", Location = new Point(10, 44), AutoSize = true});
            _passwordTextBox = new TextBox {Location = new Point(90, 40), Width = 200, UseSystemPasswordChar = true};
            var okButton = new Button {Text = "OK", DialogResult = DialogResult.OK, Location = new Point(134, 76)};
            var cancelButton = new Button {Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(215, 76)};
            Controls.AddRange(new Control[] {_userNameTextBox, _passwordTextBox, okButton, cancelButton});
            AcceptButton = okButton;
            CancelButton = cancelButton;
            if (!string.IsNullOrEmpty(userName))
            {
                ActiveControl = _passwordTextBox;
            }
        }

        public string UserName => _userNameTextBox.Text.Trim();

        public string Password => _passwordTextBox.Text;
    }
}
