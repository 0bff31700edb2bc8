/*
 * Activity that reads the file at the given RTU path through the data channel's file transfer
 * transactions and yields it as an IFile. The activity is passed to ReadFile as the target of its
 * callbacks.
 */
using NLog;
using RtuAdmin.App.Framework.DataChannels;
using RtuAdmin.App.Framework.DataChannels.TransactionChannels.FileTransfers;
using RtuAdmin.App.Framework.Files;
using RtuAdmin.App.Framework.Transactions;

namespace RtuAdmin.App.Uploading.ServiceReport.Workflow
{
    public class ReadFileOverDataChannelActivity : WorkflowTransactionActivityBase<IFile>
    {
        private readonly IDataChannel _dataChannel;
        private readonly string _pathOnRtu;

        public ReadFileOverDataChannelActivity(IDataChannel dataChannel, string pathOnRtu)
        {
            _dataChannel = dataChannel;
            _pathOnRtu = pathOnRtu;
        }


        protected override void Begin()
        {
            var transactions =_dataChannel.FileTransfer;
            // Read as text, tolerant of lost connections, logging at Debug level.
            transactions.ReadFile(_pathOnRtu, this, ReadFileMode.Text, ConnectionLostTolerance.Tolerant, LogLevel.Debug);
        }
    }
}
