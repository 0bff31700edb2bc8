namespace RtuAdmin.App.ProjectTree
{
    /// <summary>
    /// Indexes of the tree's image list (filled in MainForm.CustomInitialize): 2 group, 3 rack,
    /// 4 G30.
    /// </summary>
    public enum CurrentTreeImage
    {
        Groups = 2,
        GroupOfRtus = 3,
        GroupOfKfLites = 4
    }
}
