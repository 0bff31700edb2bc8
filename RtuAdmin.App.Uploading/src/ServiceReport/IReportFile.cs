/*
 * Gives access to a service report's content as a file.
 */
using RtuAdmin.App.Framework.Files;

namespace RtuAdmin.App.Uploading.ServiceReport
{
	public interface IReportFile
	{
		IFile File { get; }
	}
}
