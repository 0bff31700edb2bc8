/*
 * Wraps one command, run through an SshNetCommandRunner, as a blocking transaction. The base
 * transaction takes the runner's own listener and logger, so progress and logs go to the same
 * place as the runner's.
 */
using RtuAdmin.App.Framework.DataChannels.TransactionChannels.SystemOperations;
using RtuAdmin.App.Framework.Transactions;
using IxvoRio.NWorkflow;

namespace RtuAdmin.Framework.Protocols.SSH.Transactions
{
    public class SshNetExecuteCommandTransaction : BlockingOperationTransaction<ExecuteCommandResult>
    {
        public readonly string Command;
        public readonly SshNetCommandRunner<ExecuteCommandResult> Runner;

        public SshNetExecuteCommandTransaction(string command, SshNetCommandRunner<ExecuteCommandResult> runner)
            : base(runner.Listener, "ExecCommand", runner.Logger)
        {
            Command = command;
            Runner = runner;
        }

        /// <summary>
        /// Success or Failure follows the boolean from Run, and the response is returned in both
        /// cases. Response and its StandardOutput must be non-null after Run, or building the
        /// message throws.
        /// </summary>
        protected override BlockingMethodOutcome<ExecuteCommandResult> Execute()
        {
            var result = Runner.Run(Command);
            Logger.Debug("Completed ({0}).", result);
            return new BlockingMethodOutcome<ExecuteCommandResult>
            {
                Outcome = result ? Outcome.Success : Outcome.Failure,
                ReturnValue = Runner.Response,
                Message = string.Format("Received response of {0} bytes.", Runner.Response.StandardOutput.Length)
            };
        }
    }
}
