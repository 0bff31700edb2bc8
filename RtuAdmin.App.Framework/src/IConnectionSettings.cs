/*
 * The last RTU address, COM port and COM speed used, all readable and writable.
 */
using NWorkflow = IxvoRio.NWorkflow;

namespace RtuAdmin.App.Framework
{
    public interface IConnectionSettings
    {
        string PreviousRtuIpAddress { get; set; }
        string PreviousRtuComPort { get; set; }
        int PreviousRtuComSpeed { get; set; }
    }
}
