/*
 * Wraps a single file read over a data channel as a workflow transaction activity whose result is
 * the IFile that was read.
 */
using NLog;
using IxvoRio.NWorkflow;
using IxvoRio.NWorkflow.Steps;
using RtuAdmin.App.Framework.DataChannels;
using RtuAdmin.App.Framework.DataChannels.TransactionChannels.FileTransfers;
using RtuAdmin.App.Framework.Files;
using RtuAdmin.App.Framework.Transactions;

namespace RtuAdmin.App.Downloading.Workflows.Activities
{
    public class ReadFileActivity : WorkflowTransactionActivityBase<IFile>
    {
        private readonly IDataChannel _dataChannel;
        private readonly string _path;

        public ReadFileActivity(IDataChannel dataChannel, string path)
        {
            _dataChannel = dataChannel;
            _path = path;
        }

        protected override void Begin()
        {
            // Passes itself as the transaction's receiver, reads in Peek mode, asks for the
            // transaction to be repeated if the connection drops, and logs at debug level.
            _dataChannel.FileTransfer.ReadFile(_path, this, ReadFileMode.Peek, ConnectionLostTolerance.RepeatTransaction, LogLevel.Debug);
        }
    }
}
