/*
 * Opens the TCP connection as a transaction. Start logs the endpoint, hands the connect to the
 * thread pool and returns at once. The outcome is reported later from that background thread:
 * Success after ConnectAsync finishes, Cancelled on OperationCanceledException, or Error with the
 * exception message. The Error case is also logged as a warning.
 */
using System;
using System.Threading.Tasks;
using IxvoRio.NWorkflow;
using Zalnemex.Utilities.Logging;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Framework.DataChannels;
using RtuAdmin.App.Framework.Transactions;

namespace RtuAdmin.Framework.Protocol.Tcp.Transactions
{
    public class TcpConnectTransaction : TransactionReturningValueBase<VoidType>
    {
        private readonly IDataStream _dataStream;
        private readonly TcpConnectionParameters _connectionParameters;

        public TcpConnectTransaction(
            IDataStream dataStream, 
            TcpConnectionParameters connectionParameters, 
            ITransactionListener<VoidType> listener, 
            string transactionName, ILogger logger) : base(listener, transactionName, logger)
        {
            _dataStream = dataStream;
            _connectionParameters = connectionParameters;
        }

        public override void Start()
        {
            Logger.Info("Opening TCP socket {0}.", _connectionParameters.ToString());
            // Start does not wait for this task, so callers must rely on OnCompleted rather than
            // on Start returning.
            Task.Run(async () =>
            {
                try
                {
                    await _dataStream.ConnectAsync(_connectionParameters.IpAddress, _connectionParameters.PortNumber);
                    OnCompleted(Outcome.Success, "Connected");
                }
                catch (OperationCanceledException)
                {
                    OnCompleted(Outcome.Cancelled, "Cancelled");
                }
                catch (Exception exception)
                {
                    Logger.WarnException("Failed to open socket.", exception);
                    // A refused connection gives a result text such as "Unable to open socket: "
                    // followed by the socket exception's message.
                    OnCompleted(Outcome.Error, string.Format("Unable to open socket: {0}", exception.Message));
                }
            });
        }

        public override void Stop()
        {
            base.Stop();
        }
    }
}
