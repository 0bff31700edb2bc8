/*
 * Writes a service report from an outcome, its content, cleaned error output and exit code.
 */
using IxvoRio.NWorkflow;
using RtuAdmin.App.Framework.Files;

namespace RtuAdmin.App.Uploading.ServiceReport
{
    public interface IServiceReportWriter
    {
        void Write(Outcome outcome, IFile content, IFile cleanedStandardError, int exitCode);
    }
}
