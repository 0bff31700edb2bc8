/*
 * Reads device information from a unit over KF by delegating to KfStatusRequestCommand and
 * returning its result as this transaction's result.
 */
using IxvoRio.NWorkflow;
using Zalnemex.Protocols.Kf.Kingfisher;
using Zalnemex.Utilities.Logging;
using RtuAdmin.App.Framework.ModelLayer;
using RtuAdmin.App.Framework.Transactions;


namespace RtuAdmin.App.Framework.ProtocolDrivers.Kf.Transactions
{
    public class KfGetDeviceInfoTransaction : BlockingOperationTransaction<IDeviceInfo>
    {
        private readonly KfInitialiser _initialiser;

        public KfGetDeviceInfoTransaction(KfInitialiser initialiser, ITransactionListener<IDeviceInfo> listener, ILogger logger) : base(listener, "GetDeviceInfo", logger)
        {
            _initialiser = initialiser;
        }


        /// <summary>
        /// Returns the status request's device info and outcome unchanged. Without an initialiser
        /// it fails, with a placeholder device info.
        /// </summary>
        protected override BlockingMethodOutcome<IDeviceInfo> Execute()
        {
            // Used only on the null-initialiser path: a Cp30DeviceInfo with no fields set, with
            // the outcome overwritten to Failed below.
            var outcome = new BlockingMethodOutcome<IDeviceInfo>
                {
                    Outcome = (Outcome) TransactionOutcome.Incomplete,
                    ReturnValue = new Cp30DeviceInfo()
                };

            // Checked here because the status request reads KFProt from the initialiser.
            if (_initialiser == null)
            {
                outcome.Outcome = (Outcome) TransactionOutcome.Failed;
                outcome.Message = "Unable to read device info.";
                return outcome;
            }

            // The command builds its own outcome, so the one created above is never returned on
            // this path.
            return new KfStatusRequestCommand(_initialiser, Logger).Execute();
        }
    }
}
