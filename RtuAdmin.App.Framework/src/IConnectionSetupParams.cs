/*
 * Settings for setting up a connection to an RTU: connection type, serial port and speed, IP
 * address, modem, network address, retry and timing values, and via. GetShortDescription returns a
 * string for a given IRtu.
 */
using NWorkflow = IxvoRio.NWorkflow;
using Zalnemex.Utilities;

namespace RtuAdmin.App.Framework
{
    public interface IConnectionSetupParams
    {
        bool AlwaysUseKingfisher { get; set; }
        int Bps { get; set; }
        string Com { get; set; }
        ConnectionSetupType ConnectionType { get; set; }
        string IpAddress { get; set; }
        ModemSettings Modem { get; set; }
        int NetworkAddress { get; set; }
        int RepeatRate { get; set; }
        int Retries { get; set; }
        int Timeout { get; set; }
        int Via { get; set; }

        string GetShortDescription(IRtu r);
    }
}
