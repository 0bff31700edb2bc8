/*
 * Contract for deriving the next report file name from a previous one.
 */
namespace RtuAdmin.App.Uploading.ServiceReport
{
    public interface IServiceReportFilenameGenerator
    {
        string Next(string filename);
    }
}
