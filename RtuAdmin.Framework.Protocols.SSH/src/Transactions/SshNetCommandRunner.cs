/*
 * Runs one shell command over an existing SSH session and keeps its output, error text and exit
 * status in Response. Output is read while the command runs, and each chunk is reported to the
 * listener as progress. Completion is not reported to the listener, so callers read Response after
 * Run returns. Connection loss and command timeout end the run without an exception and keep
 * whatever output had arrived.
 */
namespace RtuAdmin.Framework.Protocols.SSH.Transactions
{
    using System;
    using System.IO;
    using System.Net.Sockets;
    using System.Threading;
    using App.Framework.DataChannels.TransactionChannels.SystemOperations;
    using App.Framework.Transactions;
    using IxvoRio.NWorkflow;
    using global::Zalnemex.Utilities.Logging;
    using Renci.SshNet;
    using Renci.SshNet.Common;

    public class SshNetCommandRunner<T>
    {
        public readonly ITransactionListener<T> Listener;
        public readonly ILogger Logger;
        public readonly bool SuppressCommandLogging;
        public readonly ISshNetSessionWrapper SshSession;
        public readonly TimeSpan CommandTimeLimit;

        public SshNetCommandRunner(ISshNetSessionWrapper sshSession, TimeSpan commandTimeLimit, ITransactionListener<T> listener, ILogger logger, bool suppressCommandLogging = false)
        {
            SshSession = sshSession;
            CommandTimeLimit = commandTimeLimit;
            Listener = listener;
            Logger = logger;
            SuppressCommandLogging = suppressCommandLogging;
        }

        public ExecuteCommandResult Response { get; private set; }

        /// <summary>
        /// Returns true whenever it returns; failures other than the handled ones propagate as
        /// exceptions.
        /// </summary>
        public virtual bool Run(string command)
        {
            var logCaption = SuppressCommandLogging ? "Sending command." : "Sending command: '" + command + "'";
            Logger.Debug(logCaption);

            var sshClient = new SshClient(SshSession.Session);
            var sshCommand = sshClient.CreateCommand(command);
            // Per-command timeout of 5 seconds, separate from the session timeout set below.
            sshCommand.CommandTimeout = TimeSpan.FromSeconds(5);

            // This changes the shared connection info, so the limit stays in force for later use
            // of the same session until something sets it again.
            SshSession.Session.ConnectionInfo.Timeout = CommandTimeLimit;

            var receivedText = new System.Text.StringBuilder();
            try
            {
                var asyncResult = sshCommand.BeginExecute(ar => Logger.Debug("Sent."), null);

                var streamReader = new StreamReader(sshCommand.OutputStream);

                // Polls until the command completes. Progress reports the running character total:
                // reads of 100 and then 50 characters report 100 and then 150.
                while (!asyncResult.IsCompleted)
                {
                    var charBuffer = new char[4096];
                    var receivedCharCount = streamReader.Read(charBuffer, 0, charBuffer.Length);
                    if (receivedCharCount > 0)
                    {
                        receivedText.Append(charBuffer, 0, receivedCharCount);
                        Listener.OnProgressUpdate(new TransactionProgress {Message = "Received", Progress = receivedText.Length, State = TransactionState.Transferring});
                    }
                    Thread.Sleep(1);
                }

                // Drained before EndExecute, which would otherwise take the rest of the output
                // into the command's own Result.
                receivedText.Append(streamReader.ReadToEnd());
                sshCommand.EndExecute(asyncResult);
            }
            // ReSharper disable once CatchAllClause
            catch (ThreadAbortException)
            {
                // Rethrown before the general handler, so an aborted thread is not logged as a
                // command error.
                throw;
            }
            catch (SocketException exception)
            {
                Logger.DebugException("SocketException", exception);
                // A lost connection still yields a Response, holding the output received so far
                // with "Connection lost." appended.
                OnConnectionLost(receivedText);
            }
            catch (SshConnectionException exception)
            {
                Logger.DebugException("SshConnectionException", exception);
                OnConnectionLost(receivedText);
            }
            catch (SshOperationTimeoutException)
            {
                // A timeout is logged only at Info level, and the output received so far becomes
                // the Response.
                Logger.Info("SSH command timeout.");
            }
            catch (Exception exception)
            {
                Logger.ErrorException("Exception while running command.", exception);
                // ReSharper disable once RedundantCatchClause
                throw;
            }

            // Built on every path that does not throw, including after connection loss or timeout.
            Response
                = new ExecuteCommandResult
                  {
                      StandardOutput = receivedText.ToString(),
                      StandardError = sshCommand.Error,
                      ExitCode = sshCommand.ExitStatus
                  };

            // Error text that is empty or only whitespace counts as no error.
            if (!string.IsNullOrWhiteSpace(Response.StandardError))
            {
                Logger.Warn("Error reported from RTU: '{0}'", sshCommand.Error);
            }
            return true;
        }

        private void OnConnectionLost(System.Text.StringBuilder receivedText)
        {
            Logger.Debug("Connection lost while executing command. This does occur with reset commands, etc.");
            receivedText.Append("Connection lost.");
        }
    }
}
