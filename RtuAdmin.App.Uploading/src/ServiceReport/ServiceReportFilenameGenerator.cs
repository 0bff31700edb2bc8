/*
 * Builds report names of the form "Service Report.{project}.{rtu}.{yyyyMMddHHmm}.{index}.sr1.txt".
 * The index is one more than the index found in the previous name, or 0.
 */
using System.IO;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Utilities;

namespace RtuAdmin.App.Uploading.ServiceReport
{
    public class ServiceReportFilenameGenerator : IServiceReportFilenameGenerator
    {
        private readonly IClock _clock;
        private readonly IProject _project;
        private readonly IRtu _rtu;


        public ServiceReportFilenameGenerator(IProject project, IRtu rtu, IClock clock)
        {
            _rtu = rtu;
            _clock = clock;
            _project = project;
        }


        public string Next(string filename)
        {
            // Example: "Service Report.P.R.T.3.sr1.txt" loses ".txt" and splits into
            // […,"3","sr1"], so the next index is 4. An empty name gives [""], so the index stays
            // 0.
            var splitFilename = Path.GetFileNameWithoutExtension(filename).Split('.');
            var fileIndex = 0;
            // The index is read second from the end, so dots inside the project or RTU name do not
            // shift it. If parsing fails, TryParse leaves fileIndex at 0.
            if (splitFilename.Length > 1 && int.TryParse(splitFilename[splitFilename.Length - 2], out fileIndex))
            {
                fileIndex++;
            }

            // An empty name becomes "_" so no segment of the file name is empty.
            string projectName = string.IsNullOrEmpty(_project.ProjectDisplayName) ? "_" : _project.ProjectDisplayName;
            string rtuName = string.IsNullOrEmpty(_rtu.Name) ? "_" : _rtu.Name;

            return $@"Service Report.{projectName}.{rtuName}.{_clock.Now:yyyyMMddHHmm}.{fileIndex}.sr1.txt";
        }
    }
}
