using System;
using System.CodeDom.Compiler;
using System.IO;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.Remoting;
using System.Threading;
using System.Threading.Tasks;

namespace RtuAdmin.App.Framework.DotNetInterop {
    [GeneratedCode("Resharper", "7.11")]
    public class NetworkStreamInterop : INetworkStream {
        private readonly NetworkStream _inner;

        public IAsyncResult BeginRead(byte[] buffer, int offset, int size, AsyncCallback callback, object state) {
            return _inner.BeginRead(buffer, offset, size, callback, state);
        }

        public IAsyncResult BeginWrite(byte[] buffer, int offset, int size, AsyncCallback callback, object state) {
            return _inner.BeginWrite(buffer, offset, size, callback, state);
        }

        public bool CanRead {
            get { return _inner.CanRead; }
        }

        public bool CanSeek {
            get { return _inner.CanSeek; }
        }

        public bool CanTimeout {
            get { return _inner.CanTimeout; }
        }

        public bool CanWrite {
            get { return _inner.CanWrite; }
        }

        public void Close() {
            _inner.Close();
        }

        public void Close(int timeout) {
            _inner.Close(timeout);
        }

        public void CopyTo(Stream destination) {
            _inner.CopyTo(destination);
        }

        public void CopyTo(Stream destination, int bufferSize) {
            _inner.CopyTo(destination, bufferSize);
        }

        public Task CopyToAsync(Stream destination) {
            return _inner.CopyToAsync(destination);
        }

        public Task CopyToAsync(Stream destination, int bufferSize) {
            return _inner.CopyToAsync(destination, bufferSize);
        }

        public Task CopyToAsync(Stream destination, int bufferSize, CancellationToken cancellationToken) {
            return _inner.CopyToAsync(destination, bufferSize, cancellationToken);
        }

        public ObjRef CreateObjRef(Type requestedType) {
            return _inner.CreateObjRef(requestedType);
        }

        public bool DataAvailable {
            get { return _inner.DataAvailable; }
        }

        public void Dispose() {
            _inner.Dispose();
        }

        public int EndRead(IAsyncResult asyncResult) {
            return _inner.EndRead(asyncResult);
        }

        public void EndWrite(IAsyncResult asyncResult) {
            _inner.EndWrite(asyncResult);
        }

        public void Flush() {
            _inner.Flush();
        }

        public Task FlushAsync() {
            return _inner.FlushAsync();
        }

        public Task FlushAsync(CancellationToken cancellationToken) {
            return _inner.FlushAsync(cancellationToken);
        }

        public object GetLifetimeService() {
            return _inner.GetLifetimeService();
        }

        public object InitializeLifetimeService() {
            return _inner.InitializeLifetimeService();
        }

        public long Length {
            get { return _inner.Length; }
        }

        public long Position {
            get { return _inner.Position; }
            set { _inner.Position = value; }
        }

        public int Read(byte[] buffer, int offset, int size) {
            return _inner.Read(buffer, offset, size);
        }

        public async Task<int> ReadAsync(byte[] buffer, int offset, int count, CancellationToken cancellationToken) {
            return await Task.Run(() => {
                                      try {
                                          while (!_inner.DataAvailable) {
                                              Thread.Sleep(1);
                                              if (cancellationToken.IsCancellationRequested) {
                                                  return -1;
                                              }
                                              if (RemoteClosed()) {
                                                  return 0;
                                              }
                                          }
                                          return _inner.Read(buffer, offset, count);
                                      }
                                      catch (TimeoutException) {
                                          return -1;
                                      }
                                      catch (OperationCanceledException) {
                                          return -1;
                                      }
                                      catch (Exception) {
                                          return -1;
                                      }
                                  });
        }

        public async Task<int> ReadAsync(byte[] buffer, int offset, int count) {
            return await _inner.ReadAsync(buffer, offset, count);
        }

        private static readonly PropertyInfo SocketProperty =
            typeof(NetworkStream).GetProperty("Socket", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);

        private bool RemoteClosed() {
            var socket = SocketProperty == null ? null : SocketProperty.GetValue(_inner, null) as Socket;
            return socket != null && socket.Poll(0, SelectMode.SelectRead) && socket.Available == 0;
        }

        public int ReadByte() {
            return _inner.ReadByte();
        }

        public int ReadTimeout {
            get { return _inner.ReadTimeout; }
            set { _inner.ReadTimeout = value; }
        }

        public long Seek(long offset, SeekOrigin origin) {
            return _inner.Seek(offset, origin);
        }

        public void SetLength(long value) {
            _inner.SetLength(value);
        }

        public void Write(byte[] buffer, int offset, int size) {
            _inner.Write(buffer, offset, size);
        }

        public Task WriteAsync(byte[] buffer, int offset, int count, CancellationToken cancellationToken) {
            return _inner.WriteAsync(buffer, offset, count, cancellationToken);
        }

        public Task WriteAsync(byte[] buffer, int offset, int count) {
            return _inner.WriteAsync(buffer, offset, count);
        }

        public void WriteByte(byte value) {
            _inner.WriteByte(value);
        }

        public int WriteTimeout {
            get { return _inner.WriteTimeout; }
            set { _inner.WriteTimeout = value; }
        }

        public NetworkStreamInterop(NetworkStream inner) {
            _inner = inner;
        }
    }
}
