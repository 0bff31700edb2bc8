/*
 * Describes an asynchronous byte stream: connect to an IP address and port, then read and write
 * slices of a buffer, with the underlying network stream and a connected flag exposed.
 */
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using RtuAdmin.App.Framework.DotNetInterop;

namespace RtuAdmin.App.Framework.DataChannels
{
    // facade
    public interface IDataStream
    {
        Task WriteAsync(byte[] buffer, int offset, int count);

        Task<int> ReadAsync(byte[] buffer, int offset, int count);

        Task<int> ReadAsync(byte[] buffer, int offset, int count, CancellationToken cancellationToken);

        Task ConnectAsync(IPAddress ipAddress, int portNumber);

        INetworkStream Stream { get; }

        bool Connected { get; }
    }
}
