/*
 * A transaction that performs no I/O: Execute hands back the outcome and value given to the
 * constructor. This lets a known result travel through the transactions queue to its listener.
 */
using RtuAdmin.App.Framework.Transactions;
using IxvoRio.NWorkflow;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.App.Framework.ProtocolDrivers.Kf.Transactions
{
    public class ImmediateTransaction<T> : BlockingOperationTransaction<T>
    {
        private readonly Outcome _outcome;
        private readonly T _result;

        public ImmediateTransaction(Outcome outcome, T result,
            ITransactionListener<T> listener, ILogger logger)
            : base(listener, "GetDeviceInfo", logger)
        {
            _outcome = outcome;
            _result = result;
        }

        protected override BlockingMethodOutcome<T> Execute()
        {
            return new BlockingMethodOutcome<T>
            {
                Outcome = _outcome,
                ReturnValue = _result
            };
        }
    }
}
