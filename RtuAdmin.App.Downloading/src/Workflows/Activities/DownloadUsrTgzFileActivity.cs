/*
 * Workflow activity that sends one file to the RTU at the updater's configured target path. It
 * passes itself as the transfer's transaction listener. End returns the base class's Value as the
 * step outcome.
 */
using IxvoRio.NWorkflow;
using RtuAdmin.App.Framework.DataChannels;
using RtuAdmin.App.Framework.DataChannels.TransactionChannels.FileTransfers;
using RtuAdmin.App.Framework.Files;
using RtuAdmin.App.Framework.ModelLayer;
using RtuAdmin.App.Framework.Transactions;


namespace RtuAdmin.App.Downloading.Workflows.Activities
{
    public class DownloadUsrTgzFileActivity : WorkflowTransactionActivityBase<Outcome>
    {
        private readonly Cp30UpdaterInfo _cp30UpdaterInfo;
        private readonly IDataChannel _dataChannel;
        private readonly IFile _file;

        public DownloadUsrTgzFileActivity(IDataChannel dataChannel, IFile file, Cp30UpdaterInfo cp30UpdaterInfo)
        {
            _dataChannel = dataChannel;
            _file = file;
            _cp30UpdaterInfo = cp30UpdaterInfo;
        }

        public override Outcome End()
        {
            return Value;
        }

        protected override void Begin()
        {
            // SupportForResume is the tolerance used for this large transfer. The small
            // status-file writes elsewhere use SupportInTransactionOnly instead.
            _dataChannel.FileTransfer.SendFile(_file, _cp30UpdaterInfo.DownloadUsrTgzTargetPath, this, ConnectionLostTolerance.SupportForResume);
        }
    }
}
