/*
 * Workflow activity that reads the updater's feedback file from the RTU and yields it as its IFile
 * value. The updater activities builder registers it as the ITransactionActivity<IFile> that
 * MonitorUpdaterForCompletedSignalActivity receives.
 */
using NLog;
using RtuAdmin.App.Framework.DataChannels;
using RtuAdmin.App.Framework.DataChannels.TransactionChannels.FileTransfers;
using RtuAdmin.App.Framework.Files;
using RtuAdmin.App.Framework.ModelLayer;
using RtuAdmin.App.Framework.Transactions;


namespace RtuAdmin.App.Downloading.Workflows.Updater.Activities
{
    internal class ReadUpdateStatusFileActivity : WorkflowTransactionActivityBase<IFile>
    {
        private readonly Cp30UpdaterInfo _cp30UpdaterFiles;
        private readonly IDataChannel _dataChannel;

        public ReadUpdateStatusFileActivity(IDataChannel dataChannel, Cp30UpdaterInfo cp30UpdaterFiles)
        {
            _dataChannel = dataChannel;
            _cp30UpdaterFiles = cp30UpdaterFiles;
        }

        protected override void Begin()
        {
            // Logged at Trace level because the monitor repeats this read on every poll until the
            // status is final.
            _dataChannel.FileTransfer.ReadFile(_cp30UpdaterFiles.UpdaterFeedbackFilePath, this, ReadFileMode.Normal, ConnectionLostTolerance.SupportForResume, LogLevel.Trace);
        }
    }
}
