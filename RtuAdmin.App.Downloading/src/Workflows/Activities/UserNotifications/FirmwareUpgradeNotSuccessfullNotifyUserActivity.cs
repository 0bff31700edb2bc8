/*
 * Error message box with only an OK button. It tells the user that the firmware download, or the
 * updater running in the RTU, did not finish and that they should reboot the RTU and retry.
 */
using System.Windows.Forms;
using Zalnemex.Utilities.Logging;
using RtuAdmin.App.Framework.Workflows.Activities;
using RtuAdmin.App.Utilities;

namespace RtuAdmin.App.Downloading.Workflows.Activities.UserNotifications
{
    public class FirmwareUpgradeNotSuccessfullNotifyUserActivity : PromptUserActivity
    {
        /// <summary>
        /// The title and text are fixed; only the parent window, dispatcher and logger vary.
        /// </summary>
        public FirmwareUpgradeNotSuccessfullNotifyUserActivity(IWin32Window parent, IDispatcher dispatcher, ILogger logger)
            : base("Firmware Download Did Not Complete", "There was a problem downloading the firmware the RTU or running the updater in the RTU. A partial download may have been completed.\r\n\r\nReboot the RTU and try again.",
                MessageBoxButtons.OK, MessageBoxIcon.Error, parent, dispatcher, logger)
        {
        }
    }
}
