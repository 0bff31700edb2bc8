/*
 * Workflow activity that asks the RTU, through the data channel's system operations, to start the
 * updater, passing itself as the listener. It completes with no value (VoidType).
 */
using RtuAdmin.App.Framework;
using RtuAdmin.App.Framework.DataChannels;
using RtuAdmin.App.Framework.DataChannels.TransactionChannels.FileTransfers;
using RtuAdmin.App.Framework.Files;
using RtuAdmin.App.Framework.Transactions;


namespace RtuAdmin.App.Downloading.Workflows.Updater.Activities
{
    internal class StartUpdaterActivity : WorkflowTransactionActivityBase<VoidType>
    {
        private readonly IDataChannel _dataChannel;

        public StartUpdaterActivity(IDataChannel dataChannel)
        {
            _dataChannel = dataChannel;
        }

        protected override void Begin()
        {
            _dataChannel.SystemOperations.StartUpdater(this);
        }
    }
}
