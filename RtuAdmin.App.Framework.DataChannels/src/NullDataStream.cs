/*
 * IDataStream with no connection behind it. Connected is always false, and every read, write and
 * connect throws InvalidOperationException.
 */
using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using RtuAdmin.App.Framework.DotNetInterop;

namespace RtuAdmin.App.Framework.DataChannels
{
    public class NullDataStream : IDataStream
    {
        public Task WriteAsync(byte[] buffer, int offset, int count)
        {
            throw new InvalidOperationException();
        }

        public Task<int> ReadAsync(byte[] buffer, int offset, int count)
        {
            throw new InvalidOperationException();
        }

        public Task<int> ReadAsync(byte[] buffer, int offset, int count, CancellationToken cancellationToken)
        {
            throw new InvalidOperationException();
        }

        public Task ConnectAsync(IPAddress ipAddress, int portNumber)
        {
            throw new InvalidOperationException();
        }

        /// <summary>
        /// Never assigned in this class, so it stays null.
        /// </summary>
        public INetworkStream Stream { get; private set; }
        public bool Connected { get { return false; } }
    }
}
