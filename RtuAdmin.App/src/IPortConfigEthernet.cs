/*
 * Extends the port configuration contract with gateway, IP address and netmask, each held as a
 * read-write string.
 */
using RtuAdmin.App.Framework.ModelLayer;

namespace RtuAdmin.App
{
    public interface IPortConfigEthernet : IPortConfig
    {
        string Gateway { get; set; }
        string IPAddress { get; set; }
        string NetMask { get; set; }
    }
}
