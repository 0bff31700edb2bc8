/*
 * Supplies the connect, disconnect and test operations of an SSH link. Connect and test are queued
 * on the transactions controller as transactions that share the injected session manager, while
 * disconnect answers at once without queueing. A test needs a session already set by a connect,
 * because it reads the current session's connection state before queueing anything.
 */
namespace RtuAdmin.Framework.Protocols.SSH
{
    using System;
    using Transactions;
    using App.Framework;
    using App.Framework.DataChannels.ProtocolDrivers;
    using App.Framework.DataChannels.TransactionChannels.DataLink;
    using App.Framework.Transactions;
    using IxvoRio.NWorkflow;
    using global::Zalnemex.Utilities.Logging;

    public class SshNetConnectionTransactions : IConnectionTransactions, ISynchronisable
    {
        private readonly ILogger _logger;
        private readonly ITransactionsController _transactionsController;
        private readonly SshNetSessionManager _sshNetSessionManager;
        /// <summary>
        /// Time limit for the newline sent by a connection test; while that command runs, it
        /// becomes the session's connection timeout.
        /// </summary>
        private readonly TimeSpan _testConnectionTimeout = TimeSpan.FromSeconds(10);

        public SshNetConnectionTransactions(ITransactionsController transactionsController, ILogger logger, SshNetSessionManager sshNetSessionManager)
        {
            _transactionsController = transactionsController;
            _logger = logger;
            _sshNetSessionManager = sshNetSessionManager;
            SyncRoot = new object();
        }

        void IConnectionTransactions.Connect(ITransactionListener<VoidType> listener)
        {
            _transactionsController.Enqueue(new SshNetConnectTransaction(listener, "Connect", _logger, _sshNetSessionManager));
        }

        void IConnectionTransactions.Disconnect(ITransactionListener<VoidType> listener)
        {
            // This leaves the SSH session open: it waits 10 ms and then reports success with the
            // message "Closed".
            System.Threading.Thread.Sleep(10);
            listener.OnCompleted(new VoidTransactionResult(new NullTransaction(), Outcome.Success, "Closed"));
        }

        public object SyncRoot { get; private set; }

        void IConnectionTransactions.TestConnection(ITransactionListener<VoidType> listener)
        {
            // A dropped session fails the test immediately, and nothing is queued.
            if (!_sshNetSessionManager.Session.Session.IsConnected)
            {
                listener.OnCompleted(new TransactionResult<VoidType>(new NullTransaction(), Outcome.Failure, "SSH session unexpectedly closed.", VoidType.Null));
                return;
            }

            _logger.Debug("Testing connection");

            // The session wrapper is read now, so the test uses the session current at enqueue
            // time even if a later connect replaces it.
            _transactionsController.Enqueue(new SshNetExecuteCommandsTransaction(_sshNetSessionManager.Session, new[] {"\n"}, _testConnectionTimeout, listener, _logger) );
        }
    }
}
