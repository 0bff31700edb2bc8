/*
 * Configuration section exposing the local folder used for downloaded firmware files; the
 * parameterless constructor takes it from the application's download temp folder.
 */
using System.Configuration;
using RtuAdmin.App.Utilities;

namespace RtuAdmin.App.Framework.ModelLayer
{
    public class HostInfo : ConfigurationSection
    {
        private readonly string _folder;

        public HostInfo(string folder)
        {
            _folder = folder;
        }

        public HostInfo() 
            : this(new ApplicationFolders().DownloadFirmwareTempFolder)
        {
        }

        public string FirmwareDownloadFiles
        {
            get { return _folder; }
        }
    }
}
