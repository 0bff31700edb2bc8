/*
 * Devices held as a single DataTable that callers may replace.
 */
using System.Data;
using NWorkflow = IxvoRio.NWorkflow;

namespace RtuAdmin.App.Framework
{
    public interface IDeviceCollection
    {
        DataTable DeviceTable { get; set; }
    }
}
