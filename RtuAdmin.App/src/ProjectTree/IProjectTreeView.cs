/*
 * Project tree contract with fixed projects and backups nodes, a settable current node, and
 * selection by project path that reports success as a bool. It also adds and removes RTU nodes and
 * maps a project, RTU or FTA model to its node.
 */
using RtuAdmin.App.Framework;
using RtuAdmin.App.Framework.ModelLayer;
using RtuAdmin.App.Framework.ModelLayer.Models;

namespace RtuAdmin.App.ProjectTree
{
    public interface IProjectTreeView
    {
        TBTreeNode ProjectsNode { get; }
        TBTreeNode CurrentNode { get; set; }
        TBTreeNode BackupsStoreNode { get; }
        bool SelectByProjectPath(string projectPath);
        void AddRtu(TBTreeNode parentNode, Rtu rtu);

        void ExpandAll();
        ProjectTreeNode GetProjectNode(ToolboxProject project);

        void RemoveTreeNode(Rtu rtu);

        RtuTreeNode GetRtuNode(IRtu rtu);

        IModelNode<ISeFtaModel> GetFtaServerNode(ISeFtaModel model);
    }
}
