using RtuAdmin.App.Framework.DataChannels.Workflows;

namespace RtuAdmin.App.Uploading.Configuration.Workflow
{
    /// <summary>
    /// The configuration upload rules run once the data channel is connected.
    /// </summary>
    public interface IUploadConfigurationWorkflow : IDataChannelWorkflowRules
    {
    }
}
