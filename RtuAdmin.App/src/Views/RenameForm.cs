using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace RtuAdmin.App
{
    /// <summary>
    /// Asks for a new name. OK is enabled only for a name that is not empty and not one of the
    /// names already used (the current name is allowed and means no change).
    /// </summary>
    public class RenameForm : Form
    {
        private readonly string _currentName;
        private readonly HashSet<string> _usedNames;
        private readonly TextBox _nameTextBox;
        private readonly Label _errorLabel;
        private readonly Button _okButton;

        public RenameForm(string currentName, int maxLength, IEnumerable<string> usedNames)
        {
            _currentName = currentName ?? "";
            _usedNames = new HashSet<string>((usedNames ?? Enumerable.Empty<string>()).Where(x => x != null).Select(x => x.Trim()),
                StringComparer.OrdinalIgnoreCase);

            Text = "Rename";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(320, 100);

            var label = new Label {Text = "New name:", Location = new Point(10, 12), AutoSize = true};
            _nameTextBox = new TextBox {Location = new Point(10, 30), Width = 300, MaxLength = maxLength, Text = _currentName};
            _errorLabel = new Label {Location = new Point(10, 56), AutoSize = true, ForeColor = Color.Red};
            _okButton = new Button {Text = "OK", DialogResult = DialogResult.OK, Location = new Point(154, 70)};
            var cancelButton = new Button {Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(235, 70)};
            Controls.AddRange(new Control[] {label, _nameTextBox, _errorLabel, _okButton, cancelButton});
            AcceptButton = _okButton;
            CancelButton = cancelButton;

            _nameTextBox.TextChanged += (s, e) => Validate(NewName);
            Validate(NewName);
        }

        /// <summary>
        /// The name typed, without surrounding spaces.
        /// </summary>
        public string NewName
        {
            get { return _nameTextBox.Text.Trim(); }
            set { _nameTextBox.Text = value; }
        }

        public bool NameIsValid => _okButton.Enabled;

        /// <summary>
        /// Shows the form; returns the name typed, or the current name when the user cancels.
        /// </summary>
        public static string GetNewName(string currentName, int maxLength, IEnumerable<string> usedNames)
        {
            using (var form = new RenameForm(currentName, maxLength, usedNames))
            {
                return form.ShowDialog(ToolboxApplication.RootForm) == DialogResult.OK ? form.NewName : currentName;
            }
        }

        private void Validate(string name)
        {
            string error = null;
            if (name.Length == 0)
            {
                error = "A name is required.";
            }
            else if (!name.Equals(_currentName, StringComparison.OrdinalIgnoreCase) && _usedNames.Contains(name))
            {
                error = "\"" + name + "\" already exists.";
            }
            _errorLabel.Text = error ?? "";
            _okButton.Enabled = error == null;
        }
    }
}
