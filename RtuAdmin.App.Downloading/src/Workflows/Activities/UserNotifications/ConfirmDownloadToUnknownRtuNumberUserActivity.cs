/*
 * Warning prompt asking whether to go on when the connected device's RTU number cannot be checked
 * against the project.
 */
using System.Windows.Forms;
using Zalnemex.Utilities.Logging;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Framework.ModelLayer;
using RtuAdmin.App.Framework.Workflows.Activities;
using RtuAdmin.App.Utilities;

namespace RtuAdmin.App.Downloading.Workflows.Activities.UserNotifications
{
    public class ConfirmDownloadToUnknownRtuNumberUserActivity : PromptUserActivity
    {
        /// <summary>
        /// The placeholders appear out of order in the text: {0} is the project RTU number and {1}
        /// is the device IP address, as the constructor passes them.
        /// </summary>
        private const string Message =
            "Cannot confirm that the RTU connected\r\n" +
            "on {1} is RTU number {0}.\r\n\r\n" +
            "Proceed with download?";

        public ConfirmDownloadToUnknownRtuNumberUserActivity(IRtu rtu, ICp30DeviceInfo deviceInfo, IWin32Window parent,
            IDispatcher dispatcher, ILogger logger)
            : base("Proceed?", string.Format(Message, rtu.Number, deviceInfo.IpAddress),
                MessageBoxButtons.OKCancel, MessageBoxIcon.Warning, parent, dispatcher, logger)
        {
        }
    }
}
