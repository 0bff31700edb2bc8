/*
 * Holds the fixed list of six device configuration paths in upload order, with a cursor that
 * starts at the first path.
 */
namespace RtuAdmin.App.Uploading.Configuration.Workflow
{
    public class ConfigurationFilesToUpload
    {
        private int _currentIndex;

        public ConfigurationFilesToUpload()
        {
            Files = new[]
            {
                "/usr/config/project.zip",
                "/usr/config/routes.txt",
                "/usr/config/info.txt",
                "/usr/config/protocols.txt",
                "/usr/config/rtu.txt",
                "/usr/config/termservroute.txt"
            };
            _currentIndex = 0;
        }

        public string[] Files { get; private set; }

        public void Next()
        {
            // After six calls the cursor is past the end, and reading CurrentFile then throws
            // IndexOutOfRangeException.
            _currentIndex++;
        }

        /// <summary>
        /// Example: after one call to Next this is /usr/config/routes.txt.
        /// </summary>
        public string CurrentFile => Files[_currentIndex];
    }
}
