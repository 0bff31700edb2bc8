namespace RtuAdmin.App.ProjectTree
{
    /// <summary>
    /// The data a project tree node carries in its Tag: what it is, the id of the row it stands
    /// for, its text and the project it belongs to (null for the root and the backups node).
    /// </summary>
    public class TreeNodeData
    {
        public TreeNodeData(NavTreeNodeType nodeType, int nodeId, string nodeName, ToolboxProject project)
        {
            NodeType = nodeType;
            NodeID = nodeId;
            NodeName = nodeName;
            Project = project;
        }

        public NavTreeNodeType NodeType { get; private set; }

        public int NodeID { get; private set; }

        public string NodeName { get; set; }

        public ToolboxProject Project { get; private set; }
    }
}
