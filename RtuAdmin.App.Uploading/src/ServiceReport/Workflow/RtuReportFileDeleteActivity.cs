/*
 * Removes that temporary report file on the RTU; the workflow runs this after the read.
 */
using RtuAdmin.App.Framework.DataChannels;

namespace RtuAdmin.App.Uploading.ServiceReport.Workflow
{
    public class RtuReportFileDeleteActivity : CommandOverDataChannelActivity
    {
        public RtuReportFileDeleteActivity(IDataChannel dataChannel) : base(dataChannel, "rm /tmp/report.txt")
        {
        }
    }
}
