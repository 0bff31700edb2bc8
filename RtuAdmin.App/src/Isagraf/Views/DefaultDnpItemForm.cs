using System;
using System.Drawing;
using System.Windows.Forms;
using RtuAdmin.App.Framework.ModelLayer.Repositories.Security;
using RtuAdmin.App.Framework.Security.RBAC;
using RtuAdmin.App.IsaGrafCs;
using RtuAdmin.App.Protocols;

namespace RtuAdmin.App.Isagraf.Views
{
    /// <summary>
    /// The project's default DNP3 settings, one tab a point type (the "defaultdnp_" project
    /// parameters that new DNP3 variables take). OK stores every tab.
    /// </summary>
    public class DefaultDnpItemForm : Form
    {
        /// <summary>
        /// The point types that have project defaults.
        /// </summary>
        private static readonly string[] DefaultTypes = {"BI", "BO", "BC", "AI", "AO"};

        private readonly IAccessControl _accessController;
        private readonly DefaultDnpItemControl[] _controls;

        public DefaultDnpItemForm(Rtu rtu, IIsaGrafDataSet isaDataSet, IAccessControl accessController)
        {
            _accessController = accessController;
            Text = "DNP3 Default Settings";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(410, 480);

            var tabControl = new TabControl {Location = new Point(6, 6), Size = new Size(398, 430)};
            _controls = new DefaultDnpItemControl[DefaultTypes.Length];
            for (int i = 0; i < DefaultTypes.Length; i++)
            {
                RtuAdmin.Framework.Protocols.ProtocolTypeVarInfo varInfo = ProtocolVarInfos.DnpInfo.FindTypeVarInfo(DefaultTypes[i]);
                int[] refDefTypes = ProtocolVarInfos.DnpInfo.GetRefDefTypes(varInfo, isaDataSet);
                var control = new DefaultDnpItemControl {Dock = DockStyle.Fill};
                control.Setup(rtu, isaDataSet, DefaultTypes[i], varInfo.Description, refDefTypes, refDefTypes.Length > 0 ? refDefTypes[0] : 0);
                var page = new TabPage(DefaultTypes[i]);
                page.Controls.Add(control);
                tabControl.TabPages.Add(page);
                if (control.BOControls != null)
                {
                    var controlsPage = new TabPage(DefaultTypes[i] + " Controls");
                    controlsPage.Controls.Add(control.BOControls);
                    tabControl.TabPages.Add(controlsPage);
                }
                _controls[i] = control;
            }

            var okButton = new Button {Text = "OK", Location = new Point(238, 446), DialogResult = DialogResult.OK};
            var cancelButton = new Button {Text = "Cancel", Location = new Point(322, 446), DialogResult = DialogResult.Cancel};
            okButton.Click += OkButtonClick;
            Controls.Add(tabControl);
            Controls.Add(okButton);
            Controls.Add(cancelButton);
            AcceptButton = okButton;
            CancelButton = cancelButton;
        }

        private void OkButtonClick(object sender, EventArgs e)
        {
            if (!_accessController.NotifyIfUserMayPerformOperation(PermissionID.EDIT_COMMS_DATA))
            {
                DialogResult = DialogResult.None;
                return;
            }

            foreach (DefaultDnpItemControl control in _controls)
            {
                control.SaveParams();
            }
        }
    }
}
