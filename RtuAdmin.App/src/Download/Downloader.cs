using System.IO;

namespace RtuAdmin.App.Download
{
    /// <summary>
    /// Folders of an RTU's download staging area in the project:
    /// project\download\&lt;RTU name&gt;\&lt;RTU folder&gt; holds the configuration files written for it.
    /// </summary>
    public static class Downloader
    {
        /// <summary>
        /// The RTU's staging folder, created when missing.
        /// </summary>
        public static string MakeRtunetPath(Rtu rtu)
        {
            string path = Path.Combine(Path.Combine(Path.Combine(rtu.Project.ProjectPath, "download"), rtu.Name), ToolboxApplication.Brand.RtuFolder);
            Directory.CreateDirectory(path);
            return path;
        }

        /// <summary>
        /// Puts a copy of the package in the RTU's download folder as its update file number n and
        /// returns the copy's path.
        /// </summary>
        public static string GetUpdateFile(string downloadRtuPath, string packagePath, int number)
        {
            Directory.CreateDirectory(downloadRtuPath);
            string updatePath = Path.Combine(downloadRtuPath, "update" + number + Path.GetExtension(packagePath));
            File.Copy(packagePath, updatePath, true);
            return updatePath;
        }
    }
}
