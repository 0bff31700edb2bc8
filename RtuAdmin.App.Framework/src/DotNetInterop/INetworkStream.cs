using System.Threading;
using System.Threading.Tasks;

namespace RtuAdmin.App.Framework.DotNetInterop
{
    /// <summary>
    /// The network stream of a TCP connection.
    /// </summary>
    public interface INetworkStream
    {
        Task<int> ReadAsync(byte[] buffer, int offset, int count);

        Task<int> ReadAsync(byte[] buffer, int offset, int count, CancellationToken cancellationToken);

        Task WriteAsync(byte[] buffer, int offset, int count);

        void Close(int timeout);
    }
}
