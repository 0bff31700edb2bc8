/*
 * Sends a file to the remote host by copying it over SCP to a sibling path ending in .tmp, then
 * renaming it into place with mv over the same session. Upload progress is reported to the
 * listener along the way. The file's content is first written to a temporary disk file that exists
 * only for the duration of the call. The transfer's result is carried in the return value, while
 * the transaction itself always reports Success.
 */
using System;
using System.IO;
using System.Net.Sockets;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Framework.DataChannels.TransactionChannels.SystemOperations;
using RtuAdmin.App.Framework.Files;
using RtuAdmin.App.Framework.ModelLayer;
using RtuAdmin.App.Framework.Transactions;
using IxvoRio.NWorkflow;
using Renci.SshNet;
using Renci.SshNet.Common;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.Framework.Protocols.SSH.Transactions
{
    public class SshNetSendFileTransaction : BlockingOperationTransaction<Outcome>
    {
        private const int BufferSize = 4096;
        private readonly ICp30DeviceInfo _cp30DeviceInfo;
        /// <summary>
        /// Time budget handed to the runner that performs the mv: one day.
        /// </summary>
        private readonly TimeSpan _commandTimeLimit = TimeSpan.FromDays(1);
        private readonly string _destinationPath;
        private readonly IFile _file;
        /// <summary>
        /// Used by OnUploadingProgress to push progress updates during the upload.
        /// </summary>
        private readonly ITransactionListener<Outcome> _listener;
        private readonly ILogger _logger;
        private readonly ISshNetSessionWrapper _sshSession;

        /// <summary>
        ///     Transaction to send a file to a session host.
        /// </summary>
        /// <param name="sshSession">The shared session to use.</param>
        /// <param name="file">File to send. Content is cached on disk for the send operation's duration.</param>
        /// <param name="destinationPath">The POSIX path on the remote host to send to.</param>
        /// <param name="listener">Transaction event listener.</param>
        /// <param name="cp30DeviceInfo">Handy for stubbing.</param>
        /// <param name="logger">Logger.</param>
        public SshNetSendFileTransaction(ISshNetSessionWrapper sshSession, IFile file, string destinationPath,
            ITransactionListener<Outcome> listener, ICp30DeviceInfo cp30DeviceInfo, ILogger logger)
            : base(listener, "SendFile", logger)
        {
            _file = file;
            _destinationPath = destinationPath;
            _listener = listener;
            _cp30DeviceInfo = cp30DeviceInfo;
            _logger = logger;
            _sshSession = sshSession;
        }

        /// <summary>
        ///     Executes the transaction.
        /// </summary>
        /// <returns>The overall outcome of the transaction.</returns>
        protected override BlockingMethodOutcome<Outcome> Execute()
        {
            Logger.Debug("Sending {0} byte file to '{1}'.", _file.Length, _destinationPath);

            Outcome result;
            // The disk copy exists for the whole upload and rename, and is disposed when this
            // block ends, whatever the result.
            using (var tempFileOnDisk = new TempFileOnDisk(_file))
            {
                var scpClient = new ScpClient(_sshSession.Session);
                scpClient.Uploading += OnUploadingProgress;
                scpClient.BufferSize = BufferSize;
                try
                {
                    try
                    {
                        // Uploading under a .tmp name first means the destination name only gets
                        // new content once mv runs after the upload completes. For example,
                        // /etc/app.conf is uploaded as /etc/app.conf.tmp.
                        var temporaryPath = _destinationPath + ".tmp";
                        scpClient.Upload(new FileInfo(tempFileOnDisk.Path), temporaryPath);

                        var commandRunner = new SshNetCommandRunner<ExecuteCommandResult>(_sshSession,
                            _commandTimeLimit, new NullTransactionListener<ExecuteCommandResult>(), Logger, false);

                        // Both paths are single-quoted so that spaces or shell characters in them
                        // reach mv as exactly one argument each.
                        var cmd = string.Format("mv {0} {1}", QuoteForShell(temporaryPath), QuoteForShell(_destinationPath));
                        // Success needs the runner to report completion and mv to exit with code
                        // 0. Any nonzero exit code gives Failure.
                        result = commandRunner.Run(cmd) && (commandRunner.Response.ExitCode == 0)
                            ? Outcome.Success
                            : Outcome.Failure;
                    }
                    catch (ScpException e)
                    {
                        // An SCP error mentioning a missing file or directory is reported as Abort
                        // rather than Failure, and is not logged.
                        if (e.Message.Contains("No such file"))
                        {
                            result = Outcome.Abort;
                        }
                        else
                        {
                            Logger.WarnException(string.Format("SCP exception sending {0} to the RTU", tempFileOnDisk.Path),
                                e);
                            result = Outcome.Failure;
                        }
                    }
                    catch (Exception e)
                    {
                        _logger.WarnException("Send file.", e);
                        result = Outcome.Failure;
                    }
                }
                catch (SocketException e)
                {
                    Logger.WarnException("Connection lost while sending file to RTU.", e);
                    result = Outcome.Failure;
                }
                catch (SshConnectionException e)
                {
                    Logger.WarnException("SSH connection lost while sending file to RTU.", e);
                    result = Outcome.Failure;
                }
            }
            Logger.Debug("File '{0}' send {1}.", _destinationPath, result);

            // The transaction outcome is always Success, so callers must read ReturnValue
            // (Success, Failure or Abort) to learn whether the file arrived.
            return new BlockingMethodOutcome<Outcome>
            {
                Message = "",
                Outcome = Outcome.Success,
                ReturnValue = result
            };
        }

        /// <summary>
        /// Wraps the value in single quotes and turns each embedded quote into '\'' (close the
        /// quote, add an escaped quote, reopen). For example, it's becomes 'it'\''s', and null
        /// becomes ''.
        /// </summary>
        private static string QuoteForShell(string value)
        {
            return "'" + (value ?? string.Empty).Replace("'", "'\\''") + "'";
        }

        /// <summary>
        /// Converts SCP byte counts into a Percentage and forwards it as an Executing progress
        /// update, also writing it to the trace log.
        /// </summary>
        private void OnUploadingProgress(object sender, ScpUploadEventArgs e)
        {
            var percentage = new Percentage(e.Uploaded, e.Size);
            var message = string.Format("Sent {0:N0} of {1:N0} bytes ({2})", e.Uploaded, e.Size, percentage);
            Logger.Trace(message);
            _listener.OnProgressUpdate(new TransactionProgress
            {
                Message = message,
                Progress = percentage,
                State = TransactionState.Executing
            });
        }

        /// <summary>
        /// Adds nothing beyond the base Stop.
        /// </summary>
        public override void Stop()
        {
            base.Stop();
        }
    }
}
