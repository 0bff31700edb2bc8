/*
 * Workflow activity that builds an audit file in memory and sends it to the updater's audit path
 * on the RTU. Its content depends on whether the injected file exists and whether the updater has
 * the RequiresChecksumFile capability. End returns the transfer outcome held in the base Value.
 */
using IxvoRio.NWorkflow;
using Zalnemex.Utilities.Logging;
using RtuAdmin.App.Framework.DataChannels;
using RtuAdmin.App.Framework.DataChannels.TransactionChannels.FileTransfers;
using RtuAdmin.App.Framework.Files;
using RtuAdmin.App.Framework.ModelLayer;
using RtuAdmin.App.Framework.Transactions;


namespace RtuAdmin.App.Downloading.Workflows.Updater.Activities
{
    /// <summary>
    /// Sends the md5 hash audit file for CP30Updater. This file controls the updater software.
    /// </summary>
    public class SendAuditFilesActivity : WorkflowTransactionActivityBase<Outcome>
    {
        /// <summary>
        /// The capability check reads this instance, while the target path comes from
        /// _cp30UpdaterInfo.
        /// </summary>
        private readonly Cp30UpdaterInfo _cp30Updater;
        private readonly Cp30UpdaterInfo _cp30UpdaterInfo;
        private readonly IDataChannel _dataChannel;
        private readonly IFile _file;
        private readonly ILogger _logger;

        public SendAuditFilesActivity(IDataChannel dataChannel, Cp30UpdaterInfo cp30Updater, IFile file, Cp30UpdaterInfo cp30UpdaterInfo, ILogger logger)
        {
            _dataChannel = dataChannel;
            _cp30Updater = cp30Updater;
            _file = file;
            _cp30UpdaterInfo = cp30UpdaterInfo;
            _logger = logger;
        }

        public override Outcome End()
        {
            return Value;
        }

        protected override void Begin()
        {
            _logger.Debug("Sending audit file");
            var auditFile = BuildAuditFile();
            _dataChannel.FileTransfer.SendFile(auditFile, _cp30UpdaterInfo.UpdaterAuditFilePath, this, ConnectionLostTolerance.SupportForResume);
        }

        private IFile BuildAuditFile()
        {
            // A single null character is sent when the file does not exist.
            var content = "\0";
            if (_file.Exists)
            {
                // An updater without the checksum capability gets a single space instead of a
                // hash.
                if ((_cp30Updater.Capability & UpdaterCapability.RequiresChecksumFile) == 0)
                {
                    content = " ";
                }
                else
                {
                    // With the capability set, the content is the file's MD5 hash, which is also
                    // logged at Info level.
                    content = _file.Md5Hash;
                    _logger.Info("File MD5 is '{0}'", content);
                }
            }
            return new FileInMemory(content, "Audit file");
        }
    }
}
