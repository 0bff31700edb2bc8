/*
 * Registers the firmware-result and RTU-number prompt activities as factories in a
 * dependency-injection system. Each one is provided under its own concrete type rather than a
 * shared interface, so a workflow asks for the exact prompt type it needs.
 */
using NDependencyInjection.interfaces;

namespace RtuAdmin.App.Downloading.Workflows.Activities.UserNotifications
{
    public class LibraryUserNotificationActivitiesBuilder : ISubsystemBuilder
    {
        public void Build(ISystemDefinition system)
        {
            system.HasFactory<FirmwareUpgradeSucceededNotifyUserActivity>().Provides
                <FirmwareUpgradeSucceededNotifyUserActivity>();

            system.HasFactory<FirmwareUpgradeNotSuccessfullNotifyUserActivity>().Provides
                <FirmwareUpgradeNotSuccessfullNotifyUserActivity>();

            system.HasFactory<FirmwareUpgradePromptUserActivity>().Provides<FirmwareUpgradePromptUserActivity>();

            system.HasFactory<ConfirmDownloadToDifferentRtuNumberUserActivity>().Provides<ConfirmDownloadToDifferentRtuNumberUserActivity>();

            system.HasFactory<ConfirmDownloadToUnknownRtuNumberUserActivity>().Provides
                <ConfirmDownloadToUnknownRtuNumberUserActivity>();
        }
    }
}
