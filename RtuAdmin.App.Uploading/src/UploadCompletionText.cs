/*
 * Supplies the upload's outcome messages. Inconclusive can be set and starts with the same wording
 * as the success message.
 */
using RtuAdmin.App.Framework.DataChannels.Workflows;

namespace RtuAdmin.App.Uploading
{
    public class UploadCompletionText : ICompletionText
    {
        public UploadCompletionText()
        {
            Inconclusive = "The upload was successful.";
        }


        public string Failed => "Sorry, the upload was not successful";

        public string Inconclusive { get; set; }
        public string Succeeded => "All done\nThe upload was successful.";
    }
}
