/*
 * Closes the TCP stream as a transaction. Start runs synchronously: it closes the stream with a
 * 2000 timeout only if the stream is connected. It then reports Success straight to the listener
 * with a newly built result, even when there was nothing to close.
 */
using IxvoRio.NWorkflow;
using Zalnemex.Utilities.Logging;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Framework.DataChannels;
using RtuAdmin.App.Framework.Transactions;

namespace RtuAdmin.Framework.Protocol.Tcp.Transactions
{
    public class TcpDisconnectTransaction : TransactionReturningValueBase<VoidType>
    {
        private readonly IDataStream _dataStream;

        public TcpDisconnectTransaction(IDataStream dataStream, ITransactionListener<VoidType> listener, string transactionName, ILogger logger) : base(listener, transactionName, logger)
        {
            _dataStream = dataStream;
        }

        public override void Start()
        {
            Logger.Debug("Closing stream.");
            if (_dataStream.Connected)
            {
                _dataStream.Stream.Close(2000);
            }
            // Succeeds whether or not a close happened, so disconnecting twice is not an error.
            Listener.OnCompleted(new TransactionResult<VoidType>(this, Outcome.Success, "Stream closed", default(VoidType)));
        }

        public override void Stop()
        {
            base.Stop();
        }
    }
}
