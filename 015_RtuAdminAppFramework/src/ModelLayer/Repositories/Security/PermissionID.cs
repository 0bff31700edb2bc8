namespace RtuAdmin.App.Framework.ModelLayer.Repositories.Security
{
    public enum PermissionID
    {
        None = 0,
        ManageUsers = 1,
        Configure = 2,
        Download = 3,
        /// <summary>
        /// Set to int.MaxValue so it stays apart from every real permission id.
        /// </summary>
        NoneRequired = int.MaxValue
    }
}
