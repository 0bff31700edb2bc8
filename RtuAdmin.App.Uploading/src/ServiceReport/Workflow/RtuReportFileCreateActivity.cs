/*
 * Runs the RTU diagnostic script, redirecting its output into a temporary report file on the RTU.
 */
using RtuAdmin.App.Framework.DataChannels;

namespace RtuAdmin.App.Uploading.ServiceReport.Workflow
{
    public class RtuReportFileCreateActivity : CommandOverDataChannelActivity
    {
        public RtuReportFileCreateActivity(IDataChannel dataChannel) : base(dataChannel, "/sbin/diag.sh > /tmp/report.txt")
        {
        }
    }
}
