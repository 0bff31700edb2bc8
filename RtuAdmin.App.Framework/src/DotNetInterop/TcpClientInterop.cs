using System;
using System.CodeDom.Compiler;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace RtuAdmin.App.Framework.DotNetInterop
{
    [GeneratedCode("Resharper", "7.11")]
    public class TcpClientInterop : ITcpClient
    {
        private readonly TcpClient _inner;

        public TcpClientInterop(TcpClient inner)
        {
            _inner = inner;
        }


        public int Available
        {
            get { return _inner.Available; }
        }

        public IAsyncResult BeginConnect(string host, int port, AsyncCallback requestCallback, object state)
        {
            return _inner.BeginConnect(host, port, requestCallback, state);
        }

        public IAsyncResult BeginConnect(IPAddress address, int port, AsyncCallback requestCallback, object state)
        {
            return _inner.BeginConnect(address, port, requestCallback, state);
        }

        public IAsyncResult BeginConnect(IPAddress[] addresses, int port, AsyncCallback requestCallback, object state)
        {
            return _inner.BeginConnect(addresses, port, requestCallback, state);
        }

        public Socket Client
        {
            get { return _inner.Client; }
            set { _inner.Client = value; }
        }

        public void Close()
        {
            _inner.Close();
        }

        public void Connect(string hostname, int port)
        {
            _inner.Connect(hostname, port);
        }

        public void Connect(IPAddress address, int port)
        {
            _inner.Connect(address, port);
        }

        public void Connect(IPEndPoint remoteEP)
        {
            _inner.Connect(remoteEP);
        }

        public void Connect(IPAddress[] ipAddresses, int port)
        {
            _inner.Connect(ipAddresses, port);
        }

        public Task ConnectAsync(IPAddress[] addresses, int port)
        {
            return _inner.ConnectAsync(addresses, port);
        }

        public Task ConnectAsync(IPAddress address, int port)
        {
            return _inner.ConnectAsync(address, port);
        }

        public Task ConnectAsync(string host, int port)
        {
            return _inner.ConnectAsync(host, port);
        }

        public bool Connected
        {
            get { return _inner.Connected; }
        }

        public void Dispose()
        {
            ((IDisposable)_inner).Dispose();
        }

        public void EndConnect(IAsyncResult asyncResult)
        {
            _inner.EndConnect(asyncResult);
        }

        public bool ExclusiveAddressUse
        {
            get { return _inner.ExclusiveAddressUse; }
            set { _inner.ExclusiveAddressUse = value; }
        }

        public INetworkStream GetStream()
        {
            return new NetworkStreamInterop(_inner.GetStream());
        }

        public LingerOption LingerState
        {
            get { return _inner.LingerState; }
            set { _inner.LingerState = value; }
        }

        public bool NoDelay
        {
            get { return _inner.NoDelay; }
            set { _inner.NoDelay = value; }
        }

        public int ReceiveBufferSize
        {
            get { return _inner.ReceiveBufferSize; }
            set { _inner.ReceiveBufferSize = value; }
        }

        public int ReceiveTimeout
        {
            get { return _inner.ReceiveTimeout; }
            set { _inner.ReceiveTimeout = value; }
        }

        public int SendBufferSize
        {
            get { return _inner.SendBufferSize; }
            set { _inner.SendBufferSize = value; }
        }

        public int SendTimeout
        {
            get { return _inner.SendTimeout; }
            set { _inner.SendTimeout = value; }
        }
    }
}
