/*
 * Warning prompt asking whether to go on when the project's RTU address differs from the connected
 * RTU's address.
 */
using System.Windows.Forms;
using Zalnemex.Utilities.Logging;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Framework.Workflows.Activities;
using RtuAdmin.App.Utilities;

namespace RtuAdmin.App.Downloading.Workflows.Activities.UserNotifications
{
    public class ConfirmDownloadToDifferentRtuNumberUserActivity : PromptUserActivity
    {
        /// <summary>
        /// {0} takes the project RTU number and {1} the device number. Both are formatted once,
        /// when the activity is constructed.
        /// </summary>
        private const string Message =
            "The address of the RTU in this project is {0}.\r\n" +
            "The address of the target RTU is {1}.\r\n" +
            "The addresses do not match.\r\n\r\n" +
            "Proceed with download?";

        public ConfirmDownloadToDifferentRtuNumberUserActivity(IRtu rtu, IDeviceInfo deviceInfo, IWin32Window parent,
            IDispatcher dispatcher, ILogger logger) : base("Proceed?", string.Format(Message, rtu.Number, deviceInfo.Number),
                MessageBoxButtons.OKCancel, MessageBoxIcon.Warning, parent, dispatcher, logger)
        {
        }
    }
}
