/*
 * Tree node for the "Local backups" entry. The constructor sets fixed node data and image index
 * 21. The node's context menu is empty instead of the base "New Project" menu. On selection it
 * reports a focus change with no argument, then runs the base selection handling.
 */
using RtuAdmin.App.Framework;
using RtuAdmin.App.Framework.Context;
using RtuAdmin.App.Framework.Security.RBAC;
using RtuAdmin.App.Utilities;
using RtuAdmin.App.Properties;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.App.ProjectTree
{
    public class BackupsNode : TBTreeNode
    {
        public const string NodeText = "Local backups";

        public BackupsNode(IAccessControl accessControl, ICurrentContextService currentContextService, IDispatcher dispatcher, ILogger logger)
            : base(NodeText, accessControl, currentContextService, dispatcher, logger.GetChild("Backups"))
        {
            // Assigning Data also runs MakeContextMenuStrip and UpdateToolTip through the base
            // setter.
            Data = new TreeNodeData(NavTreeNodeType.Backups, 1, "Backups", null);
            ImageIndex = 21;
        }

        public override System.Windows.Forms.ContextMenuStrip MakeContextMenuStrip()
        {
            // Only returns a new empty strip. The base OnSelection assigns the returned strip to
            // ContextMenuStrip.
            return new System.Windows.Forms.ContextMenuStrip();
        }

        public override void OnSelection()
        {
            ContextService.OnFocusChanged();
            base.OnSelection();
        }
    }
}
