/*
 * Adapts the channel's ImproveSecurityOnRtu transaction to the workflow activity model. Begin
 * keeps the workflow listener and starts the transaction with this object as the transaction's
 * listener. When the transaction completes, its outcome is stored in Value and the workflow
 * listener is told, after which End returns that outcome. Begin must come before completion,
 * because OnCompleted uses the stored listener. Progress updates, events and Cancel are ignored.
 */
using IxvoRio.NWorkflow;
using RtuAdmin.App.Framework.DataChannels;
using RtuAdmin.App.Framework.DataChannels.TransactionChannels.SystemOperations;
using RtuAdmin.App.Framework.Transactions;

namespace RtuAdmin.App.Framework.ProtocolDrivers.Framework.PolicyDistribution
{
    public class ImproveRtuSecurityActivity : ITransactionActivity<Outcome>, ITransactionListener<ExecuteCommandResult>
    {
        public readonly IDataChannel DataChannel;
        private IActivityListener<Outcome> _listenerBeginCalledWith;

        public ImproveRtuSecurityActivity(IDataChannel dataChannel)
        {
            DataChannel = dataChannel;
            SyncRoot = new object();
        }

        public void Cancel()
        {
        }

        public void OnEvent(object value)
        {
        }

        public object SyncRoot { get; private set; }

        public Outcome End()
        {
            return Value;
        }

        public void Begin(IActivityListener<Outcome> listener)
        {
            _listenerBeginCalledWith = listener;
            DataChannel.SystemOperations.ImproveSecurityOnRtu(this);
        }

        public Outcome Value { get; private set; }

        void ITransactionListener<ExecuteCommandResult>.OnCompleted(
            TransactionResult<ExecuteCommandResult> value)
        {
            Value = value.Outcome;
            _listenerBeginCalledWith.OnCompleted(this);
        }

        void ITransactionListener<ExecuteCommandResult>.OnProgressUpdate(TransactionProgress value)
        {
        }
    }
}
