/*
 * Creates the report file on disk in the selected folder under a name that does not yet exist.
 * FindUnusedFilename starts from an empty name and asks the generator for the next name. It
 * combines that name with the folder path and repeats while a file of that name exists. The
 * generator raises the index it parses from the previous name.
 */
using System.IO;
using Zalnemex.Utilities.Logging;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Framework.Files;
using RtuAdmin.App.Framework.Workflows.Activities;

namespace RtuAdmin.App.Uploading.ServiceReport
{
    public class ServiceReportFileFactory : IFactory<IFile>
    {
        private readonly SelectedFolder _destinationFolder;
        private readonly ILogger _logger;
        private readonly IServiceReportFilenameGenerator _reportFilenameGenerator;


        public ServiceReportFileFactory(SelectedFolder destinationFolder, IServiceReportFilenameGenerator reportFilenameGenerator, ILogger logger)
        {
            _destinationFolder = destinationFolder;
            _reportFilenameGenerator = reportFilenameGenerator;
            _logger = logger;
        }


        public IFile Create(object param = null)
        {
            var filePath = FindUnusedFilename();
            return new FileOnDisk(filePath, "Service report");
        }


        private string FindUnusedFilename()
        {
            // An empty start gives no index to parse, so the first name carries index 0.
            var filename = "";
            filename = GetNextFilePath(filename);
            // Each retry bumps the index, so "….0.sr1.txt" is followed by "….1.sr1.txt". The full
            // path is passed back in, and the generator strips the directory itself.
            while (File.Exists(filename))
            {
                filename = GetNextFilePath(filename);
            }
            return filename;
        }


        private string GetNextFilePath(string filename) => Path.Combine(_destinationFolder.Path, _reportFilenameGenerator.Next(filename));
    }
}
