/*
 * Defines the firmware-download confirmation prompt: a fixed title and warning text, with OK and
 * Cancel buttons and an exclamation icon.
 */
using System.Windows.Forms;
using Zalnemex.Utilities.Logging;
using RtuAdmin.App.Framework.Workflows.Activities;
using RtuAdmin.App.Utilities;


namespace RtuAdmin.App.Downloading.Workflows.Activities.UserNotifications
{
    public class FirmwareUpgradePromptUserActivity : PromptUserActivity
    {
        /// <summary>
        /// Only the owner window, dispatcher and logger vary; the wording and buttons are fixed in
        /// this base call.
        /// </summary>
        public FirmwareUpgradePromptUserActivity(IWin32Window parent, IDispatcher dispatcher, ILogger logger) : 
            base("Firmware Download",
                 @"You are about to upgrade firmware on your RTU.
                
  * This process may take several minutes
  * Any downloaded logic and logged events will be cleared
  * The RTU will restart one or more times
                
Warning: Do not switch off RTU during this process.", MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation, parent, dispatcher, logger)
        {
        }
    }
}
