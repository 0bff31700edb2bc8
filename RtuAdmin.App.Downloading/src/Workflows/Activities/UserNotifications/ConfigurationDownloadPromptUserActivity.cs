/*
 * OK/Cancel warning prompt shown before a configuration-type download, with the title and wording
 * built from the caller's mode text.
 */
using System.Windows.Forms;
using Zalnemex.Utilities.Logging;
using RtuAdmin.App.Framework.Workflows.Activities;
using RtuAdmin.App.Utilities;

namespace RtuAdmin.App.Downloading.Workflows.Activities.UserNotifications
{
    public class ConfigurationDownloadPromptUserActivity : PromptUserActivity
    {
        /// <summary>
        /// The mode text appears as given in the title and lowercased in the body. For example,
        /// "Logic" gives the title "Logic Download" and the line "You are about to update logic on
        /// your RTU." modeText must not be null, because ToLower is called on it while the base
        /// arguments are built.
        /// </summary>
        public ConfigurationDownloadPromptUserActivity(IWin32Window parent, IDispatcher dispatcher, ILogger logger, string modeText) : base(modeText + " Download", "You are about to update " + modeText.ToLower() +
                                                                                                                                 " on your RTU.\n" +
                                                                                                                                 "\n" +
                                                                                                                                 "   * This process may take several minutes\n" +
                                                                                                                                 "   * The RTU will be restarted\n" +
                                                                                                                                 "\n" +
                                                                                                                                 "Warning: Do not switch off RTU during this process.",
                MessageBoxButtons.OKCancel, MessageBoxIcon.Warning, parent, dispatcher, logger)
        {
        }
    }
}
