/*
 * Connects the KF initialiser if it is not already connected, then sends a status request to
 * confirm the link and uses that request's outcome as the transaction's outcome. A failed connect
 * returns Failed without sending the request.
 */
using NLog;
using IxvoRio.NWorkflow;
using Zalnemex.Protocols.Kf.Kingfisher;
using Zalnemex.Utilities.Logging;
using ILogger = Zalnemex.Utilities.Logging.ILogger;
using RtuAdmin.App.Framework.Transactions;


namespace RtuAdmin.App.Framework.ProtocolDrivers.Kf.Transactions
{
    public class KfConnectTransaction : BlockingOperationTransaction<VoidType>
    {
        private readonly KfInitialiser _initialiser;

        public KfConnectTransaction(KfInitialiser initialiser, ITransactionListener<VoidType> listener, ILogger logger) : base(listener, "Connect", logger)
        {
            _initialiser = initialiser;
        }

        protected override BlockingMethodOutcome<VoidType> Execute()
        {
            Logger.Debug("Connecting");

            var outcome = new VoidBlockingMethodOutcome {Message = "Completed"};
            // An existing connection is reused, so a second call only sends another status
            // request.
            if (!_initialiser.Connected)
            {
                if (!_initialiser.Connect())
                {
                    outcome.Outcome = (Outcome) TransactionOutcome.Failed;
                    return outcome;
                }
            }

            // The status request's device info is discarded and only its outcome is kept, so a
            // connect that succeeds but gets a bad status reply still ends Failed.
            outcome.Outcome = new KfStatusRequestCommand(_initialiser, Logger).Execute().Outcome;

            return outcome;
        }
    }
}
