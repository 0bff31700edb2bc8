/*
 * Produces the next service report filename from a given filename.
 */
namespace RtuAdmin.App.Uploading.ServiceReport
{
	public interface IServiceReportFilenameGenerator
	{
		string Next(string filename);
	}
}
