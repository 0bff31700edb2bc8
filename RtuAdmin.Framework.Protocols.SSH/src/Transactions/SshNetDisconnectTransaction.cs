/*
 * Disconnects a given SSH session wrapper as a transaction. A socket error during the disconnect
 * is logged as the device having already gone rather than treated as a failure.
 */
namespace RtuAdmin.Framework.Protocols.SSH.Transactions
{
    using System.Net.Sockets;
    using App.Framework;
    using App.Framework.Transactions;
    using global::Zalnemex.Utilities.Logging;

    public class SshNetDisconnectTransaction : TransactionReturningValueBase<VoidType>
    {
        private readonly ISshNetSessionWrapper _sshSession;

        public SshNetDisconnectTransaction(ISshNetSessionWrapper sshSession, ITransactionListener<VoidType> listener, string transactionName, ILogger logger) : base(listener, transactionName, logger)
        {
            _sshSession = sshSession;
        }

        public override void Start()
        {
            Logger.Trace("Starting Disconnect transaction");

            try
            {
                // Only a SocketException is absorbed here; any other exception from the disconnect
                // leaves Start.
                _sshSession.Disconnect();
            }
            catch (SocketException exception)
            {
                Logger.DebugException("Exception while disconnecting SSH connection. RTU has probably already disconnected.", exception);
            }
        }
    }
}
