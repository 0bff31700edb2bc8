/*
 * An IWorkflowReportListener whose Report does nothing, discarding every report.
 */
using RtuAdmin.App.Framework.Models;


namespace RtuAdmin.App.Downloading.Workflows.Updater.Activities
{
    public class NullReportListener : IWorkflowReportListener
    {
        public void Report(WorkflowReport report)
        {
        }
    }
}
