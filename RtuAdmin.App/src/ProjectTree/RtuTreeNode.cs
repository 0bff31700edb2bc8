/*
 * Represents one RTU as a node in the project tree. Its label combines the RTU number and name,
 * its text color follows the load state, and its tooltip shows the address, debug IP, capture
 * status and description. Selecting the node builds the context menu if needed, sets which items
 * are enabled from the EditData permission, connection type and communication state, and then
 * updates the selected RTU, mirroring and focus context. Renaming goes through FinishEditing,
 * which checks the text with Rtu.FixName before storing it.
 */
using System.Drawing;
using System.Windows.Forms;
using RtuAdmin.App;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Framework.Security.RBAC;
using RtuAdmin.App.Framework.Context;
using RtuAdmin.App.Framework.ModelLayer.Repositories.Security;
using RtuAdmin.App.Utilities;
using Zalnemex.Utilities;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.App.ProjectTree
{
    public class RtuTreeNode : TBTreeNode
    {
        public readonly Rtu Rtu;

        /// <summary>
        /// The base gets an empty label because the text depends on the RTU; Rtu must be assigned
        /// before ConstructNodeText runs, or that call would dereference null.
        /// </summary>
        public RtuTreeNode(Rtu rtu, IAccessControl accessController, ICurrentContextService currentContextService, ILogger logger, IDispatcher dispatcher)
            : base(string.Empty, accessController, currentContextService, dispatcher, logger.GetChild("RTU"))
        {
            Rtu = rtu;
            Text = ConstructNodeText();
            NoPropertiesDialog = false;
        }

        public override int GroupId => Rtu.GroupId;

        public override int Id => Rtu.Id;

        public string ConstructNodeText()
        {
            // Number 5 with name Pump gives "5 : Pump"; a null Number interpolates as empty,
            // giving " : Pump".
            return $"{Rtu.Number} : {Rtu.Name}";
        }

        // return null if name is invalid
        public override string FinishEditing(string userText)
        {
            // A null result means no change; it is also returned when FixName rejects the text,
            // and in both cases the RTU name stays as it was.
            if (IsEditing)
                return null;

            string name = Rtu.FixName(userText);
            if (name == null)
                return null;

            // The edit is closed before the model name changes, so the returned label reflects the
            // new name.
            EndEdit(false);

            Rtu.Name = name;

            string newName = ConstructNodeText();
            UpdateToolTip();
            return newName;
        }

        public override ContextMenuStrip MakeContextMenuStrip()
        {
            // Every mode except DictionaryView gets the RTU-type menu from the project's RTU list;
            // a mode not listed here keeps the current ContextMenuStrip, which may be null.
            switch (ToolboxApplication.RootForm.FormMode)
            {
                case MainFormMode.ProjectView:
                    ContextMenuStrip = Data.Project.Rtus.MakeRtuContextMenuStrip(Rtu.RtuType, AccessControl);
                    break;

                case MainFormMode.EventlogView:
                    ContextMenuStrip = Data.Project.Rtus.MakeRtuContextMenuStrip(Rtu.RtuType, AccessControl);
                    break;

                case MainFormMode.DictionaryView:
                    ContextMenuStrip = MakeDictionaryContextMenuStrip();
                    break;

                case MainFormMode.MapView:
                    ContextMenuStrip = Data.Project.Rtus.MakeRtuContextMenuStrip(Rtu.RtuType, AccessControl);
                    break;

                case MainFormMode.CommsAnalyzer:
                    ContextMenuStrip = Data.Project.Rtus.MakeRtuContextMenuStrip(Rtu.RtuType, AccessControl);
                    break;
            }
            return ContextMenuStrip;
        }

        public override RtuTreeNode NewRtuTreeNode(Rtu rtu, bool select)
        {
            return ((TBTreeNode)Parent).NewRtuTreeNode(rtu, select);
        }

        public override void OpenProperties()
        {
            Rtu.OpenProperties(AccessControl);
        }

        public override void OnSelection()
        {
            // Deleted RTUs skip all selection handling, including the base class call.
            if (Rtu.Deleted) return;

            Logger.Info("Selected RTU '{0}'", Rtu.Name);

            if (ContextMenuStrip == null)  // called when rtu has been added
                ContextMenuStrip = MakeContextMenuStrip();

            base.OnSelection();

            // The menu is first disabled item by item when EditData is missing; the lines below
            // then set Download, Upload, WarmStartRTU and New by their own rules, so Upload can be
            // enabled again without that permission.
            ContextMenuStrip.Enabled = true;

            if (!AccessControl.HasPermission(PermissionID.EditData))
            {
                foreach (ToolStripItem item in ContextMenuStrip.Items)
                {
                    item.Enabled = false;
                }
            }

            if (Rtu != ToolboxApplication.RootForm.Presenter.CurrentRtu && !Rtu.IsMirrored) ToolboxApplication.RootForm.SetRedundancy(RedundancyLevel.Primary);  // avoid problems with mapview

            // These casts expect a Tools item holding Download; a menu without them throws here.
            ToolStripMenuItem miTools = (ToolStripMenuItem)ContextMenuStrip.Items["Tools"];
            ToolStripMenuItem miDownload = (ToolStripMenuItem)miTools.DropDownItems["Download"];
            ConnectionSetupParams connectionSetupParams = new ConnectionSetupParams(Rtu.Project.Database.TblProjectParam);
            // Download needs a non-TCP connection and EditData; Upload needs only a non-TCP
            // connection.
            miDownload.Enabled = ((connectionSetupParams.ConnectionType != ConnectionSetupType.Tcp) && (AccessControl.HasPermission(PermissionID.EditData)));
            miTools.DropDownItems["Upload"].Enabled = !(connectionSetupParams.ConnectionType == ConnectionSetupType.Tcp);
            miTools.DropDownItems["WarmStartRTU"].Enabled = (!ToolboxApplication.RootForm.CommunicatingToRTU && AccessControl.HasPermission(PermissionID.EditData));

            ToolStripItem miNew = ContextMenuStrip.Items["New"];
            if (miNew != null)
                miNew.Enabled = !Rtu.IsFull() && AccessControl.HasPermission(PermissionID.EditData) && ToolboxApplication.IsaGrafInstalled;

            if (ContextMenuStrip.Items.ContainsKey("Locate"))
            {
                ContextMenuStrip.Items["Locate"].Visible = true;
                ContextMenuStrip.Items["Separator7"].Visible = true;
            }

            TreeView.LabelEdit = false;

            // Update global context
            Data.Project.Rtus.SelectedRtu = Rtu;
            ToolboxApplication.RootForm.SetupMirroring(Rtu);

            ContextService.OnFocusChanged(Rtu.Model);
        }

        public void SetLoadStateDisplay()
        {
            // Green stays as the color for any load state not matched below.
            Color nodeColor = Color.Green;

            switch (Rtu.LoadState)
            {
                case LoadState.Offline:
                    nodeColor = Color.DarkGray;
                    break;

                case LoadState.Warning:
                    nodeColor = Color.Firebrick;
                    break;

                case LoadState.Green:
                    nodeColor = Color.Black;
                    break;

                case LoadState.Online:
                    nodeColor = Color.Black;
                    break;
            }

            ForeColor = nodeColor;
        }

        public override void UpdateToolTip()
        {
            // RTU 5 named Pump gives "Address 5, Pump, " followed by the debug IP, then "
            // Capturing Packets" while capturing, then the description on a new line if there is
            // one.
            string toolTipCaption = $"Address {Rtu.Number}, {Rtu.Name}, {Rtu.GetDebugIpAddress(Rtu.ProcessorId)}";
            if (Rtu.IsCapturing)
                toolTipCaption += "  Capturing Packets";
            if (!string.IsNullOrEmpty(Rtu.Description))
                toolTipCaption = toolTipCaption + "\n" + Rtu.Description;
            ToolTipText = toolTipCaption;
        }

        private ContextMenuStrip MakeDictionaryContextMenuStrip()
        {
            ContextMenuStrip strip = new ContextMenuStrip();
            // Dictionary items are added only when the dictionary control exists and the RTU has a
            // number; the basic items are always appended.
            if (ToolboxApplication.RootForm.DictionaryCtrl != null)
            {
                if (Rtu.Number != null)
                {
                    ToolboxApplication.RootForm.DictionaryCtrl.DictionaryTable.AddRtuMenuItems(strip, Rtu.Number.Value, AccessControl);
                }
            }
            Data.Project.Rtus.AddBasicMenuItems(strip, AccessControl);
            return strip;
        }
    }
}
