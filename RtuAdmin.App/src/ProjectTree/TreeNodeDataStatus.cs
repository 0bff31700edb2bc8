namespace RtuAdmin.App.ProjectTree
{
    /// <summary>
    /// Icon suffix of a unit row in the group view: unbuilt, RTU or card.
    /// </summary>
    public enum TreeNodeDataStatus
    {
        Unbuilt,
        RTU,
        Card
    }
}
