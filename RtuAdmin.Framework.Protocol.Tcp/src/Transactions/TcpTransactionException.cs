/*
 * Thrown when the TCP stream is requested while not connected.
 */
using System;

namespace RtuAdmin.Framework.Protocol.Tcp.Transactions
{
    public class TcpTransactionException : Exception
    {
        public TcpTransactionException(string message) : base(message)
        {
        }
    }
}
