/*
 * Navigation tree node kinds with implicit values from Root=0 to SeFTA=10.
 */
namespace RtuAdmin.App.ProjectTree
{
    public enum NavTreeNodeType
    {
        Root,
        Project,
        RTU,
        Group,
        Security,
        Users,
        Roles,
        User,
        Role,
        Backups,
        SeFTA
    }
}
