using System.Collections.Generic;
using System.IO;

namespace RtuAdmin.App.Framework.Security
{
    /// <summary>
    /// The files of a project folder, its subfolders included, whose signatures the manifest
    /// keeps.
    /// </summary>
    public class ProjectFilesToChecksum
    {
        private readonly string _projectPath;

        public ProjectFilesToChecksum(string projectPath)
        {
            _projectPath = projectPath;
        }

        public IEnumerable<string> GetFilePaths()
        {
            return Directory.GetFiles(_projectPath, "*", SearchOption.AllDirectories);
        }
    }
}
