/*
 * Supplies the fixed messages shown when a firmware download fails, succeeds or ends
 * inconclusively. Only the inconclusive text can be set; by default it says the RTU is updating
 * and will reboot.
 */
using RtuAdmin.App.Framework.DataChannels.Workflows;

namespace RtuAdmin.App.Downloading
{
    public class FirmwareDownloadCompletionText : ICompletionText
    {
        public FirmwareDownloadCompletionText()
        {
            Inconclusive = "The download was successful. The RTU is now updating and will reboot.\n" +
                           "This may take a few minutes.";
        }

        public string Failed => "Sorry, the download was not successful";
        public string Inconclusive { get; set; }
        public string Succeeded => "All done\nThe download was successful\nYour RTU has been updated.";
    }
}
