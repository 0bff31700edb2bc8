/*
 * Identity, connection, timing and file-path details of a device. Only IpAddress can be set
 * directly, and Merge takes in another IDeviceInfo.
 */
using System;
using NWorkflow = IxvoRio.NWorkflow;
using RtuAdmin.App.Framework.ModelLayer;

namespace RtuAdmin.App.Framework
{
    public interface IDeviceInfo
    {
        Version FirmwareVersion { get; }
        int? Number { get; }
        IpAddress IpAddress { get; set; }
        string UserName { get; }
        string Password { get; }
        IDeviceTimingInfo Timing { get; }
        string SecurityPolicyPath { get; }
        string ConfigurationFilePath { get; }

        void Merge(IDeviceInfo deviceInfo);
    }
}
