/*
 * Transport choice; Tcp and Udp are aliases with the same values as TCP and UDP.
 */
namespace RtuAdmin.App.Framework
{
    public enum EthernetDataLayerType
    {
        Unknown,
        TCP,
        UDP,
        Tcp = TCP,
        Udp = UDP
    }
}
