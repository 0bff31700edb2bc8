/*
 * Packages a backup category, an optional description and the given project's display name, policy
 * id and current user name into a backup request.
 */
using RtuAdmin.App.Utilities.Backups;

namespace RtuAdmin.App.Framework
{
    public class ProjectBackupRequest : BackupRequest
    {
        public ProjectBackupRequest(string category, IProject project, string description = "")
            : base(category)
        {
            Description = description;
            ProjectName = project.ProjectDisplayName;
            PolicyId = (string)project.Authentication.PolicyId;
            UserName = project.Authentication.CurrentUser.UserName;
        }
    }
}
