/*
 * Runs a list of commands in order over one shared session, with a single time budget that covers
 * the whole list rather than each command.
 */
using System;
using System.Diagnostics;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Framework.Transactions;
using IxvoRio.NWorkflow;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.Framework.Protocols.SSH.Transactions
{
    public class SshNetExecuteCommandsTransaction : BlockingOperationTransaction<VoidType>
    {
        private readonly string[] _commands;
        private readonly TimeSpan _commandTimeout;
        private readonly ISshNetSessionWrapper _sshSession;

        public SshNetExecuteCommandsTransaction(ISshNetSessionWrapper sshSession, string[] commands,
            TimeSpan commandTimeout,
            ITransactionListener<VoidType> listener, ILogger logger)
            : base(listener, "ExecCommands", logger)
        {
            _sshSession = sshSession;
            _commands = commands;
            _commandTimeout = commandTimeout;
        }

        protected override BlockingMethodOutcome<VoidType> Execute()
        {
            var sw = new Stopwatch();
            sw.Start();
            foreach (var command in _commands)
            {
                // Each runner gets only what is left of the budget. With a 30 s timeout, if the
                // first two commands took 12 s and 15 s, the third gets 3 s. Once elapsed time
                // passes the timeout, the remaining commands are skipped and the result is
                // Failure. Exactly zero time left still starts the command.
                var remainingTime = _commandTimeout - sw.Elapsed;
                if (remainingTime < TimeSpan.Zero)
                {
                    return new BlockingMethodOutcome<VoidType> {Outcome = Outcome.Failure};
                }
                var commandRunner = new SshNetCommandRunner<VoidType>(_sshSession, remainingTime, Listener, Logger,
                    false);
                // The result of Run is not consulted, so an empty list, or any list that finishes
                // within the budget, ends in Success.
                commandRunner.Run(command);
            }
            return new BlockingMethodOutcome<VoidType> {Outcome = Outcome.Success};
        }
    }
}
