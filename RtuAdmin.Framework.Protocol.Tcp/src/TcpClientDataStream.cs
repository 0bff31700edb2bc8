/*
 * Puts a TCP client behind IDataStream. ConnectAsync creates a new client with 5000 send and
 * receive timeouts and starts the connect. Reads and writes go through the Stream property, which
 * throws TcpTransactionException until a client exists and reports itself connected. The two read
 * overloads signal a closed channel differently: the plain one returns 0, while the cancellable
 * one returns -1. The cancellable one also returns -1 when IOException or ObjectDisposedException
 * is thrown while the read is being started.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using RtuAdmin.App.Framework.DataChannels;
using RtuAdmin.App.Framework.DotNetInterop;
using RtuAdmin.Framework.Protocol.Tcp.Transactions;

namespace RtuAdmin.Framework.Protocol.Tcp
{
    public class TcpClientDataStream : IDataStream
    {
        /// <summary>
        /// Stays null until the first ConnectAsync, and a new client replaces it on every later
        /// call.
        /// </summary>
        private ITcpClient _tcpClient;


        public bool Connected
        {
            get { return _tcpClient != null && _tcpClient.Connected; }
        }

        public INetworkStream Stream
        {
            get
            {
                if (!Connected)
                {
                    throw new TcpTransactionException("Attempt to use a stream on a channel that is not connected.");
                }
                return _tcpClient.GetStream();
            }
        }

        /// <summary>
        /// Has no connected check of its own, so writing before a connect throws through Stream.
        /// </summary>
        public Task WriteAsync(byte[] buffer, int offset, int count)
        {
            return Stream.WriteAsync(buffer, offset, count);
        }

        public Task<int> ReadAsync(byte[] buffer, int offset, int count)
        {
            if (!Connected)
            {
                // Returns 0, the value stream reads use for end of stream.
                return Task.FromResult(0);
            }
            return Stream.ReadAsync(buffer, offset, count);
        }

        public Task<int> ReadAsync(byte[] buffer, int offset, int count, CancellationToken cancellationToken)
        {
            try
            {
                if (!Connected)
                {
                    return Task.FromResult(-1);
                }
                return Stream.ReadAsync(buffer, offset, count, cancellationToken);
            }
            catch (System.IO.IOException) // Not connected
            {
                return Task.FromResult(-1);
            }
            catch (ObjectDisposedException) // Not connected
            {
                return Task.FromResult(-1);
            }
        }

        public Task ConnectAsync(IPAddress ipAddress, int portNumber)
        {
            // The timeouts are set before the connect starts, so they apply from the first
            // transfer.
            _tcpClient = new TcpClientInterop(new TcpClient());
            _tcpClient.SendTimeout = 5000;
            _tcpClient.ReceiveTimeout = 5000;
            return _tcpClient.ConnectAsync(ipAddress, portNumber);
        }
    }
}
