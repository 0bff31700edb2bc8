/*
 * Two upload commands, one for configuration and one for the service report.
 */
using NWorkflow = IxvoRio.NWorkflow;

namespace RtuAdmin.App.Framework
{
    public interface IUploadService
    {
        Binding.IWinformCommand UploadConfigurationCommand { get; }
        Binding.IWinformCommand UploadServiceReportCommand { get; }
    }
}
