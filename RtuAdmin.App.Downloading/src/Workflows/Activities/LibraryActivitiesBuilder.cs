/*
 * Registers the activity types that the download workflows resolve. The device-info activity is a
 * singleton and the updater-control activities are factories. The updater monitoring activity
 * comes through a nested subsystem, and the user-notification activities are added by running
 * their builder directly into the same system.
 */
using NDependencyInjection.interfaces;
using RtuAdmin.App.Downloading.Workflows.Activities.UserNotifications;
using RtuAdmin.App.Downloading.Workflows.Updater.Activities;

namespace RtuAdmin.App.Downloading.Workflows.Activities
{
    public class LibraryActivitiesBuilder : ISubsystemBuilder
    {
        #region ISubsystemBuilder Members

        public void Build(ISystemDefinition system)
        {
            system.HasSingleton<GetDeviceInfoActivity>().Provides<GetDeviceInfoActivity>();

            system.HasFactory<SendUpdaterRebootCommandActivity>().Provides<SendUpdaterRebootCommandActivity>();
            system.HasFactory<ReadUpdateStatusFileActivity>().Provides<ReadUpdateStatusFileActivity>();
            system.HasFactory<MonitorForRtuRebootedActivity>().Provides<MonitorForRtuRebootedActivity>();
            system.HasFactory<ResetStatusFileActivity>().Provides<ResetStatusFileActivity>();
            system.HasFactory<StartUpdaterActivity>().Provides<StartUpdaterActivity>();
            // Only MonitorUpdaterForCompletedSignalActivity is exposed from the
            // UpdaterActivitiesBuilder subsystem.
            system.HasSubsystem(new UpdaterActivitiesBuilder()).Provides<MonitorUpdaterForCompletedSignalActivity>();
            new LibraryUserNotificationActivitiesBuilder().Build(system);
        }

        #endregion
    }
}
