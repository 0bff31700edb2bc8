using System.Collections.Generic;
using System.IO;

namespace RtuAdmin.App.Utilities.Backups
{
    /// <summary>
    /// Lists the directories and files to back up for one category. Metadata defaults to empty
    /// strings rather than null, and only subclasses can set it.
    /// </summary>
    public class BackupRequest
    {
        public string Category { get; private set; }
        /// <summary>
        /// Duplicates are kept; adding the same item twice lists it twice.
        /// </summary>
        private readonly List<DirectoryInfo> _sourceDirectories = new List<DirectoryInfo>();
        private readonly List<FileInfo> _sourceFiles = new List<FileInfo>();

        public BackupRequest(string category)
        {
            Category = category;
            Description = string.Empty;
            ProjectName = string.Empty;
            PolicyId = string.Empty;
            UserName = string.Empty;
        }

        public void Add(DirectoryInfo directory)
        {
            _sourceDirectories.Add(directory);
        }

        public void Add(FileInfo file)
        {
            _sourceFiles.Add(file);
        }

        public DirectoryInfo[] Directories
        {
            // Returns a copy, so callers cannot change the request's list.
            get { return _sourceDirectories.ToArray(); }
        }

        public FileInfo[] Files
        {
            get { return _sourceFiles.ToArray(); }
        }

        public string Description { get; protected set; }

        public string ProjectName { get; protected set; }
        
        public string PolicyId { get; protected set; }

        public string UserName { get; protected set; }

        public override string ToString()
        {
            return string.Format("request: Category '{0}', {1} directories, {2} files", Category, Directories.Length, Files.Length);
        }

    }
}
