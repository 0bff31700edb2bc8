/*
 * Information message box with an OK button, confirming that all firmware files were downloaded
 * and the RTU was updated. The title and text are fixed; only the parent window, dispatcher and
 * logger are supplied.
 */
using System.Windows.Forms;
using Zalnemex.Utilities.Logging;
using RtuAdmin.App.Framework.Workflows.Activities;
using RtuAdmin.App.Utilities;

namespace RtuAdmin.App.Downloading.Workflows.Activities.UserNotifications
{
    public class FirmwareUpgradeSucceededNotifyUserActivity : PromptUserActivity
    {
        public FirmwareUpgradeSucceededNotifyUserActivity(IWin32Window parent, IDispatcher dispatcher, ILogger logger) : base("Firmware Download Succeeded",
            "All files downloaded and the RTU has been updated.",
            MessageBoxButtons.OK, MessageBoxIcon.Information, parent, dispatcher, logger)
        {
        }
    }
}
