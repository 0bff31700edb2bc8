/*
 * Empty IDeviceInfo: the firmware version is an UnknownVersion, Number is always null, IpAddress
 * can be set, the other properties stay null, and Merge throws NotImplementedException.
 */
using System;
using RtuAdmin.App.Framework.ModelLayer;

namespace RtuAdmin.App.Framework
{
    public class NullDeviceInfo : IDeviceInfo
    {
        public NullDeviceInfo()
        {
            FirmwareVersion = new UnknownVersion();
        }

        public Version FirmwareVersion { get; private set; }

        public int? Number
        {
            get { return null; }
        }

        public IpAddress IpAddress { get; set; }

        public string UserName { get; private set; }

        public string Password { get; private set; }

        public IDeviceTimingInfo Timing { get; private set; }

        public string SecurityPolicyPath { get; private set; }

        public string ConfigurationFilePath { get; private set; }

        public void Merge(IDeviceInfo deviceInfo)
        {
            throw new NotImplementedException();
        }
    }
}
