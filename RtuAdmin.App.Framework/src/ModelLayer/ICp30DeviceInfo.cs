/*
 * Extends IDeviceInfo with two IProtocolDependentUpdaterInfo entries, a Cp30UpdaterInfo and a
 * metadata folder string.
 */
namespace RtuAdmin.App.Framework.ModelLayer
{
    public interface ICp30DeviceInfo : IDeviceInfo
    {
        IProtocolDependentUpdaterInfo KfProtocol { get; }

        IProtocolDependentUpdaterInfo SshProtocol { get; }

        Cp30UpdaterInfo Updater { get; }

        string ProjectMetadataFolder { get; }
    }
}
