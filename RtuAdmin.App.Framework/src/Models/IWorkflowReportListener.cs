/*
 * Callback contract that receives WorkflowReport objects.
 */
namespace RtuAdmin.App.Framework.Models
{
    public interface IWorkflowReportListener
    {
        void Report(WorkflowReport report);
    }
}
