using RtuAdmin.App.Framework.DataChannels.Workflows;

namespace RtuAdmin.App.Uploading.ServiceReport.Workflow
{
    // The interface as declared in UploadingServiceReportWorkflow.cs, whose class copy is left out
    // of the build in favour of UploadingServiceReportWorkflow.2.cs.
    public interface IUploadServiceReportWorkflow : IDataChannelWorkflowRules
    {
    }
}
