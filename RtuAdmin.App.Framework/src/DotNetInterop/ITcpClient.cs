/*
 * Declares the connection members of System.Net.Sockets.TcpClient as an interface, with GetStream
 * returning INetworkStream rather than NetworkStream, so callers depend on neither concrete class.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace RtuAdmin.App.Framework.DotNetInterop
{
    /// <summary>
    /// Dispose is declared directly instead of by extending IDisposable, so a using statement
    /// cannot take a variable typed as ITcpClient.
    /// </summary>
    public interface ITcpClient
    {
        int Available { get; }
        Socket Client { get; set; }
        bool Connected { get; }
        bool ExclusiveAddressUse { get; set; }
        LingerOption LingerState { get; set; }
        bool NoDelay { get; set; }
        int ReceiveBufferSize { get; set; }
        int ReceiveTimeout { get; set; }
        int SendBufferSize { get; set; }
        int SendTimeout { get; set; }

        IAsyncResult BeginConnect(string host, int port, AsyncCallback requestCallback, object state);
        IAsyncResult BeginConnect(IPAddress address, int port, AsyncCallback requestCallback, object state);
        IAsyncResult BeginConnect(IPAddress[] addresses, int port, AsyncCallback requestCallback, object state);
        void Close();
        void Connect(string hostname, int port);
        void Connect(IPAddress address, int port);
        void Connect(IPEndPoint remoteEP);
        void Connect(IPAddress[] ipAddresses, int port);
        Task ConnectAsync(IPAddress[] addresses, int port);
        Task ConnectAsync(IPAddress address, int port);
        Task ConnectAsync(string host, int port);
        void Dispose();
        /// <summary>
        /// Completes a connect started by one of the BeginConnect overloads and takes the
        /// IAsyncResult that call returned.
        /// </summary>
        void EndConnect(IAsyncResult asyncResult);
        INetworkStream GetStream();
    }
}
