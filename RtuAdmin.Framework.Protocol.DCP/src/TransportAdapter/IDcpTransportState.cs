/*
 * One way of sending a command text through the lower file transfer.
 */
namespace RtuAdmin.Framework.Protocol.DCP.TransportAdapter
{
    internal interface IDcpTransportState
    {
        void Send(string commandText);
    }
}
