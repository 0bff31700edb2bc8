/*
 * Sends one KF function code with no payload and blocks until the response callback fires. The
 * callback records whether the reply's communication result was good and releases the wait, and
 * Execute turns that flag into Succeeded or Failed.
 */
using System.Threading;
using IxvoRio.NWorkflow;
using Zalnemex.Protocols.Kf.KFPackets;
using Zalnemex.Protocols.Kf.Kingfisher;
using Zalnemex.Utilities.Logging;
using RtuAdmin.App.Framework.DataChannels.Exceptions;
using RtuAdmin.App.Framework.Transactions;


namespace RtuAdmin.App.Framework.ProtocolDrivers.Kf.Transactions
{
    public class KfSendCommandTransaction : BlockingOperationTransaction<VoidType>
    {
        private readonly KFFuncCodes _funcCode;
        private readonly KfInitialiser _initialiser;
        private readonly AutoResetEvent _waitHandle = new AutoResetEvent(false);
        /// <summary>
        /// Written by ReceivedResponse before it signals the handle, and read by Execute after the
        /// wait.
        /// </summary>
        private bool _transactionSucceeded;

        public KfSendCommandTransaction(KFFuncCodes funcCode, KfInitialiser initialiser, ITransactionListener<VoidType> listener, ILogger logger)
            : base(listener, string.Format("SendCommand({0})", funcCode), logger)
        {
            _funcCode = funcCode;
            _initialiser = initialiser;
        }

        protected override BlockingMethodOutcome<VoidType> Execute()
        {
            // A missing initialiser is thrown as an invalid channel state, unlike the other errors
            // here, which are returned as Failed.
            if (_initialiser == null)
            {
                throw new RtuAdminDataChannelInvalidStateTransitionException(Logger, "KF protocol not initialised");
            }

            Logger.Debug("Sending command {0}.", _funcCode);

            var kfRequester = new KfRequester(_funcCode, _initialiser.KFProt);
            kfRequester.SetResponseDelegate(ReceivedResponse);
            bool transactionInProgress = kfRequester.Request(null);

            // False means no request was started, so no response will arrive to release the wait.
            if (!transactionInProgress)
            {
                Logger.Error("Send {0} command transaction failed.", _funcCode);
                return (Outcome) TransactionOutcome.Failed;
            }

            // Released only by ReceivedResponse.
            _waitHandle.WaitOne();
            return _transactionSucceeded ? (Outcome) TransactionOutcome.Succeeded : (Outcome) TransactionOutcome.Failed;
        }


        private void ReceivedResponse(KFResponseEventArgs args, KFFuncCodes replycode)
        {
            // Only g_RXGOOD counts as success; any other receive result fails the command.
            _transactionSucceeded = (args.CommResult == RxResult.g_RXGOOD);
            _waitHandle.Set();
        }
    }
}
