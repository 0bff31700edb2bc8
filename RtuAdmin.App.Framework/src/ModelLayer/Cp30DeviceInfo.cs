/*
 * Holds the connection and firmware details of one CP30 device and keeps its updater capability in
 * step with the firmware version. Setting FirmwareVersion to a new value calls Updater.Update, so
 * the updater's Capability reflects the last version assigned. Merge copies the version and Number
 * from another device description only when that description's version is known.
 */
using System;

namespace RtuAdmin.App.Framework.ModelLayer
{
    public class Cp30DeviceInfo : ICp30DeviceInfo
    {
        private readonly UnknownVersion _unknownVersion = new UnknownVersion();
        private Version _firmwareVersion;

        /// <summary>
        /// Updater must be created before FirmwareVersion is assigned, because the setter calls
        /// Updater.Update and would otherwise dereference null.
        /// </summary>
        public Cp30DeviceInfo()
        {
            Updater = new Cp30UpdaterInfo();
            Timing = new Cp30TimingInfo();
            FirmwareVersion = new UnknownVersion();
            SshProtocol = new SshProtocolInfo();
            KfProtocol = new KfProtocolInfo();
        }

        public Version FirmwareVersion
        {
            get { return _firmwareVersion; }
            set
            {
                // Only a changed value triggers Updater.Update; assigning the same version again
                // leaves Capability untouched.
                if (_firmwareVersion != value)
                {
                    _firmwareVersion = value;
                    Updater.Update(_firmwareVersion);
                }
            }
        }

        public string ProjectMetadataFolder
        {
            get { return "/usr/kingfisher/data"; }
        }

        public string SecurityPolicyPath
        {
            get { return ProjectMetadataFolder + "/data.1.1"; }
        }
        public string ConfigurationFilePath
        {
            get { return ProjectMetadataFolder + "/data.2.1"; }
        }
        public string UserName
        {
            get { return "root"; }
        }
        public string Password
        {
            get { return "PASSWORD_PLACEHOLDER"; }
        }

        public IpAddress IpAddress { get; set; }
        public IProtocolDependentUpdaterInfo KfProtocol { get; private set; }
        
        public int? Number { get; set; }
        
        public IProtocolDependentUpdaterInfo SshProtocol { get; private set; }
        
        public IDeviceTimingInfo Timing { get; private set; }
        public Cp30UpdaterInfo Updater { get; private set; }

        public void Merge(IDeviceInfo deviceInfo)
        {
            // A source whose version is unknown leaves this object unchanged, Number included.
            if (!_unknownVersion.Equals(deviceInfo.FirmwareVersion))
            {
                FirmwareVersion = deviceInfo.FirmwareVersion;
                Number = deviceInfo.Number;
                FirmwareVersion = deviceInfo.FirmwareVersion;
            }
        }
    }
}
