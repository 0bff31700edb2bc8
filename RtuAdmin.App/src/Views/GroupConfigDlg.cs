using System;
using System.Drawing;
using System.Windows.Forms;
using RtuAdmin.App.Framework.ModelLayer.Repositories.Security;
using RtuAdmin.App.Framework.Security.RBAC;

namespace RtuAdmin.App
{
    /// <summary>
    /// A group's properties: its name. Read-only without the permission to edit the configuration;
    /// OK needs a name.
    /// </summary>
    public class GroupConfigDlg : Views.BasePropertyDialog
    {
        private readonly TextBox _nameTextBox;

        public GroupConfigDlg(IAccessControl accessController) : base(accessController)
        {
            Text = "Group Properties";
            var page = new TabPage("General") {UseVisualStyleBackColor = true};
            tabControl.TabPages.Add(page);
            page.Controls.Add(new Label {Text = "Name:", Location = new Point(10, 15), AutoSize = true});
            _nameTextBox = new TextBox {Location = new Point(80, 12), Width = 280, MaxLength = 50};
            page.Controls.Add(_nameTextBox);
            _nameTextBox.TextChanged += (s, e) => okButton.Enabled = ReadOnlyMode || GroupName.Length > 0;
            okButton.Click += (s, e) =>
            {
                if (!ReadOnlyMode)
                {
                    DialogResult = DialogResult.OK;
                }
            };
            ReadOnlyMode = !accessController.HasPermission(PermissionID.EditConfiguration);
            if (ReadOnlyMode)
            {
                Text += " (Read Only)";
            }
        }

        public string GroupName
        {
            get { return _nameTextBox.Text.Trim(); }
            set { _nameTextBox.Text = value; }
        }
    }
}
