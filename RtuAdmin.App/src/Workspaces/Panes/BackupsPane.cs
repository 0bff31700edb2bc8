using System.Linq;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Utilities;
using RtuAdmin.App.Framework.Context;
using RtuAdmin.App.Framework.Controllers;
using RtuAdmin.App.Framework.ModelLayer.Models;
using RtuAdmin.App.Framework.ModelLayer.Repositories;
using RtuAdmin.App.Utilities.Backups;
using ILogger = Zalnemex.Utilities.Logging.ILogger;

namespace RtuAdmin.App.Workspaces
{
    /// <summary>
    /// The local backups of projects, newest first, with restore.
    /// </summary>
    public class BackupsPane : ListPane
    {
        private readonly ICurrentContextService _contextService;
        private readonly IBackupModelRepositories _backups;

        public BackupsPane(ICurrentContextService contextService, INavigationController navigation, IApplicationOperations operations,
            IOwningWindow owner, IViewOptionsController viewOptions, IBackupService backupService, IBackupModelRepositories backups,
            ChangeBroadcaster<PreSaveNotificationEvent> preSaveBroadcaster, ILogger logger)
            : base("Backups", "Project", "Time", "User", "Description")
        {
            _contextService = contextService;
            _backups = backups;
            List.MultiSelect = false;
            List.SelectedIndexChanged += (s, e) => _contextService.OnFocusChanged(SelectedTags.ToArray());
            AddButton("&Restore", operations.RestoreProjectCommand, () => SelectedTags.FirstOrDefault());
            Reload();
        }

        public override void Reload()
        {
            SetItems(_backups.UserBackups.GetAll().OrderByDescending(x => x.TimeUtc).ToList(),
                b => new[] {b.ProjectName, b.TimeUtc.ToLocalTime().ToString("g"), b.UserName, b.Description});
        }
    }
}
