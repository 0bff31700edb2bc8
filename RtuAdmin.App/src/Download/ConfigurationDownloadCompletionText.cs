/*
 * Supplies the messages for a configuration download that fails, succeeds, or succeeds without
 * reconnecting.
 */
using RtuAdmin.App.Framework.DataChannels.Workflows;

namespace RtuAdmin.App.Download
{
    public class ConfigurationDownloadCompletionText : ICompletionText
    {
        public ConfigurationDownloadCompletionText()
        {
            // Only Inconclusive is settable, so callers can replace this default; Failed and
            // Succeeded are fixed.
            Inconclusive = "Update completed successfully but unable to reconnect.\n" +
                           "Possibly due to changed IP address.";
        }

        public string Failed
        {
            get { return "Sorry, the download was not successful"; }
        }

        public string Inconclusive { get; set; }

        public string Succeeded
        {
            get { return "All done\nThe download was successful\nYour RTU has been updated."; }
        }
    }
}
