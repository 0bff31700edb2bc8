/*
 * Workflow activity that overwrites the updater feedback file on the RTU with the text "Starting".
 * That text begins with neither "2" nor "9", so MonitorUpdaterForCompletedSignalActivity treats it
 * as still in progress and keeps polling.
 */
using IxvoRio.NWorkflow;
using RtuAdmin.App.Framework.DataChannels;
using RtuAdmin.App.Framework.DataChannels.TransactionChannels.FileTransfers;
using RtuAdmin.App.Framework.Files;
using RtuAdmin.App.Framework.ModelLayer;
using RtuAdmin.App.Framework.Transactions;


namespace RtuAdmin.App.Downloading.Workflows.Updater.Activities
{
    internal class ResetStatusFileActivity : WorkflowTransactionActivityBase<Outcome>
    {
        private readonly Cp30UpdaterInfo _cp30UpdaterFiles;
        private readonly IDataChannel _dataChannel;

        public ResetStatusFileActivity(IDataChannel dataChannel, Cp30UpdaterInfo cp30UpdaterFiles)
        {
            _dataChannel = dataChannel;
            _cp30UpdaterFiles = cp30UpdaterFiles;
        }

        protected override void Begin()
        {
            var file = new FileInMemory("Starting", "Status file");
            // This short write uses the in-transaction-only tolerance rather than the resumable
            // mode used for large downloads.
            _dataChannel.FileTransfer.SendFile(file, _cp30UpdaterFiles.UpdaterFeedbackFilePath, this, ConnectionLostTolerance.SupportInTransactionOnly);
        }
    }
}
