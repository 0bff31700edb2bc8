/*
 * Base for activities that run one fixed shell command on the RTU through the data channel's
 * system operations, with ExecuteCommandResult as the result type. The constructor is protected,
 * so each subclass supplies its command.
 */
using NLog;
using RtuAdmin.App.Framework.DataChannels;
using RtuAdmin.App.Framework.DataChannels.TransactionChannels.FileTransfers;
using RtuAdmin.App.Framework.DataChannels.TransactionChannels.SystemOperations;
using RtuAdmin.App.Framework.Files;
using RtuAdmin.App.Framework.Transactions;

namespace RtuAdmin.App.Uploading.ServiceReport.Workflow
{
    public class CommandOverDataChannelActivity : WorkflowTransactionActivityBase<ExecuteCommandResult>
    {
        private readonly IDataChannel _dataChannel;
        private readonly string _command;


        protected CommandOverDataChannelActivity(IDataChannel dataChannel, string command)
        {
            _dataChannel = dataChannel;
            _command = command;
        }


        protected override void Begin()
        {
            ISystemOperationTransactions transactions = _dataChannel.SystemOperations;
            // This activity is handed to the transaction as the target of its callbacks.
            transactions.ExecuteCommand(_command, this);
        }
    }
}
