using System;
using System.IO;
using System.Net.Sockets;
using NLog;
using Renci.SshNet;
using Renci.SshNet.Common;
using RtuAdmin.App.Framework.DataChannels.TransactionChannels.FileTransfers;
using RtuAdmin.App.Framework.Files;
using RtuAdmin.App.Framework.ModelLayer;
using RtuAdmin.App.Framework.Transactions;
using IxvoRio.NWorkflow;
using Zalnemex.Utilities.Logging;
using ILogger = Zalnemex.Utilities.Logging.ILogger;

namespace RtuAdmin.Framework.Protocols.SSH.Transactions
{
    /// <summary>
    ///     This transaction reads a file from a session's host. The file does not need to exist.
    /// </summary>
    public class SshNetReadFileTransaction : BlockingOperationTransaction<IFile>
    {
        private const int BufferSize = 4096;
        private readonly ICp30DeviceInfo _cp30DeviceInfo;
        private readonly ConnectionLostTolerance _connectionLostTolerance;
        private readonly LogLevel _logLevel;
        private readonly string _sourcePath;
        private readonly ISshNetSessionWrapper _sshSession;

        /// <summary>
        ///     Transaction to read a file from a sessions host.
        /// </summary>
        /// <param name="sshSession">The shared session to execute the method in.</param>
        /// <param name="sourcePath">The file path to read from.</param>
        /// <param name="cp30DeviceInfo">Handy for stubbing.</param>
        /// <param name="listener">Transaction event callback.</param>
        public SshNetReadFileTransaction(ISshNetSessionWrapper sshSession, string sourcePath,
            ITransactionListener<IFile> listener,
            ICp30DeviceInfo cp30DeviceInfo,
            ConnectionLostTolerance connectionLostTolerance, ILogger logger, LogLevel logLevel)
            : base(listener, "FileRead", logger)
        {
            _sourcePath = sourcePath;
            _logLevel = logLevel;
            _cp30DeviceInfo = cp30DeviceInfo;
            _connectionLostTolerance = connectionLostTolerance;
            _sshSession = sshSession;
        }

        /// <summary>
        ///     Executes the transaction.
        /// </summary>
        /// <returns>The read file. Null if an error occurred.</returns>
        protected override BlockingMethodOutcome<IFile> Execute()
        {
            Logger.Log(_logLevel, "Reading file {0} from RTU", _sourcePath);

            // The stream is only a starting capacity of 128 KiB and grows for larger files.
            using (var fileData = new MemoryStream(128*1024))
            {
                var hasError = false;
                var scpClient = new ScpClient(_sshSession.Session);
                // The error event marks the read as failed even when no exception is thrown.
                scpClient.ErrorOccurred += (x, y) => { hasError = true; };
                scpClient.BufferSize = BufferSize;
                try
                {
                    try
                    {
                        // A missing file is not a failure: the ScpException is only logged and an
                        // empty file is returned with success.
                        scpClient.Download(_sourcePath, fileData);
                    }
                    catch (ScpException e)
                    {
                        // The missing-file case is found by matching the exception message text,
                        // so a change in that wording moves it to the general logging branch.
                        if (e.Message.Contains("No such file"))
                        {
                            Logger.Debug("File or directory not found.");
                        }
                        else
                        {
                            Logger.DebugException(
                                "Exception while reading file from RTU. This is normal if the file does not exist.", e);
                        }
                    }
                }
                catch (SshConnectionException ex)
                {
                    // Connection loss is caught outside the inner try so it is handled apart from
                    // SCP errors.
                    hasError |= OnConnectionException(ex);
                }
                catch (SocketException ex)
                {
                    hasError |= OnConnectionException(ex);
                }
                // The content is always returned, even after a failure, so callers must check the
                // outcome and not the file.
                var readFile = new FileInMemory(fileData.ToArray(), "Read file");
                return new BlockingMethodOutcome<IFile>
                {
                    Message = "",
                    Outcome = hasError ? Outcome.Failure : Outcome.Success,
                    ReturnValue = readFile
                };
            }
        }

        /// <summary>
        /// Returns true when the lost connection should count as a failure, that is for every
        /// tolerance except Tolerant.
        /// </summary>
        private bool OnConnectionException(Exception exception)
        {
            Logger.DebugException(
                "Exception while reading file from RTU. The RTU may be rebooting while status is being read.",
                exception);
            return _connectionLostTolerance != ConnectionLostTolerance.Tolerant;
        }
    }
}
