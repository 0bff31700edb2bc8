/*
 * Decorates another system operations implementation with SSH versions of command execution and
 * updater start. Each is queued as a transaction on the shared controller over the session current
 * at call time. Device information is still fetched by the inner implementation, through a
 * listener that reports every completion as a success. Single commands go through a command runner
 * and batches through a multi-command transaction; both use a one-day time limit.
 */
namespace RtuAdmin.Framework.Protocols.SSH
{
    using System;
    using Transactions;
    using App.Framework;
    using App.Framework.DataChannels.ProtocolDrivers;
    using App.Framework.DataChannels.TransactionChannels.SystemOperations;
    using App.Framework.ModelLayer;
    using App.Framework.Transactions;
    using global::Zalnemex.Utilities.Logging;

    public class SshNetSystemOperationTransactions : ISystemOperationTransactions, ISynchronisable
    {
        private readonly KeyworkReplacementFormatter _commandFormatter;
        private readonly ISystemOperationTransactions _inner;
        private readonly ILogger _logger;
        /// <summary>
        /// Passed to the runner, which sets it as the session's connection timeout while a command
        /// runs.
        /// </summary>
        private readonly TimeSpan _commandTimeLimit = TimeSpan.FromDays(1);
        private readonly ITransactionsController _transactionsController;
        private readonly ISshNetSessionManager _sshNetSessionManager;

        public SshNetSystemOperationTransactions(ITransactionsController transactionsController, 
                                                 ISystemOperationTransactions inner,
                                                 KeyworkReplacementFormatter commandFormatter,
                                                 ILogger logger,
                                                 ISshNetSessionManager sshNetSessionManager)
        {
            _transactionsController = transactionsController;
            _sshNetSessionManager = sshNetSessionManager;
            _inner = inner;
            _commandFormatter = commandFormatter;
            _logger = logger.GetChild("System");
            SyncRoot = new object();
        }

        public void ImproveSecurityOnRtu(ITransactionListener<ExecuteCommandResult> listener)
        {
            var command = _sshNetSessionManager.GetCommandToSecureOrNoop();
            // Logging is suppressed because the secure command contains the derived username and
            // password.
            EnqueueExecuteCommandTransaction(command, listener, suppressCommandLogging: true);
        }

        public void ExecuteCommand(string command, ITransactionListener<ExecuteCommandResult> listener)
        {
            EnqueueExecuteCommandTransaction(command, listener, suppressCommandLogging: false);
        }

        private void EnqueueExecuteCommandTransaction(string command, ITransactionListener<ExecuteCommandResult> listener, bool suppressCommandLogging)
        {
            // A new runner is built for each command, binding the session wrapper and listener at
            // enqueue time.
            var sshCommandRunner = new SshNetCommandRunner<ExecuteCommandResult>(_sshNetSessionManager.Session, _commandTimeLimit, listener, _logger, suppressCommandLogging);
            var transaction = new SshNetExecuteCommandTransaction(command, sshCommandRunner);
            _transactionsController.Enqueue(transaction);
        }

        public void ExecuteCommands(string[] commands, ITransactionListener<VoidType> listener)
        {
            _transactionsController.Enqueue(new SshNetExecuteCommandsTransaction(_sshNetSessionManager.Session, commands, _commandTimeLimit, listener, _logger));
        }

        public void GetDeviceInfo(ITransactionListener<IDeviceInfo> listener)
        {
            // Failures from the inner implementation reach the listener as successes, with their
            // message and value kept.
            _inner.GetDeviceInfo(new PermissiveTransactionListenerDecorator<IDeviceInfo>(listener));
        }

        public void StartUpdater(ITransactionListener<VoidType> listener)
        {
            // The formatter fills in the braced placeholders before queueing. The first command
            // writes 0 to the rebooted flag file. The second extracts the updater executable from
            // the downloaded archive with tar's error output discarded, stops any running update
            // and updated processes, and then starts the updater.
            var commands = new[]
                           {
                               "echo '0' > {RebootedFlagFilePath}",
                               "tar -xzf {DownloadUsrTgzTargetPath} .{UpdaterExecutablePath} 2>/dev/null; killall -q update updated; {UpdaterExecutablePath}"
                           };
            ExecuteCommands(_commandFormatter.Format(commands), listener);
        }

        public object SyncRoot { get; private set; }
    }
}
