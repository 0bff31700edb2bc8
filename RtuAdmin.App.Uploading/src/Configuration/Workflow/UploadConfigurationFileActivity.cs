/*
 * Reads one configuration file from the device over the data channel and saves it under the
 * application's upload temporary folder. The nested activity starts a binary read of the path at
 * the ConfigurationFilesToUpload cursor. The base class runs that read as a transaction, passing
 * progress to OnTransactionProgress and the read file with its outcome to OnTransactionCompleted.
 * Because the workflow advances the cursor between steps and the activity is registered through a
 * factory, each upload step reads the next path.
 */
using System;
using System.IO;
using IxvoRio.NWorkflow;
using IxvoRio.NWorkflow.ProgressMonitoring;
using Zalnemex.Utilities.Logging;
using RtuAdmin.App.Framework.DataChannels;
using RtuAdmin.App.Framework.DataChannels.TransactionChannels.FileTransfers;
using RtuAdmin.App.Framework.Files;
using RtuAdmin.App.Framework.Transactions;
using RtuAdmin.App.Utilities;

namespace RtuAdmin.App.Uploading.Configuration.Workflow
{
    internal class UploadConfigurationFileActivity : ActivityUsingTransactionBase<Outcome, IFile>
    {
        /// <summary>
        /// Fixed byte count that progress is measured against, whatever the real file size.
        /// </summary>
        private const int MaxUploadBytes = 10000000;
        private readonly ConfigurationFilesToUpload _filesToUpload;
        private readonly ILogger _logger;

        public UploadConfigurationFileActivity(ConfigurationFilesToUpload filesToUpload,
                                               IDataChannel dataChannel,
                                               ILogger logger)
            : base(dataChannel, new GenerateServiceReportActivity(dataChannel, filesToUpload))
        {
            _filesToUpload = filesToUpload;
            _logger = logger;
        }

        protected override void OnTransactionProgress(IActivityProgress progress)
        {
            // Example: 2,500,000 bytes read gives 0.25, and a file larger than MaxUploadBytes
            // gives a fraction above 1.
            double completed = (double) progress.Completed/MaxUploadBytes;
            // The byte count is shown with group separators, e.g. 1234567 as 1,234,567, while a
            // count of 0 prints as an empty number under this format.
            var info = new ProgressInfo
            {
                Message = string.Format("Read {0:###,###,###} bytes.", (int) progress.Completed),
                Completed = completed,
                StartingWeight = MaxUploadBytes,
                Total = MaxUploadBytes
            };
            Listener.OnProgress(info);
        }

        protected override Outcome OnTransactionCompleted(Outcome transactionOutcome, IFile result)
        {
            try
            {
                // A failed outcome is only logged as a warning; the save below still runs, and the
                // same outcome is returned.
                if (transactionOutcome != Outcome.Success)
                {
                    _logger.Warn("File not uploaded.");
                }
                // A null result throws here and is rethrown by the catch below.
                _logger.Info("File read {0}. Read {1} bytes.", transactionOutcome, result.Length);

                var temporaryFolder = new ApplicationFolders().UploadConfigurationTempFolder;
                // Only the name part is kept, so /usr/config/rtu.txt is saved as rtu.txt in the
                // temporary folder, replacing any earlier file of that name.
                var fileName = Path.GetFileName(_filesToUpload.CurrentFile);
                File.WriteAllBytes(Path.Combine(temporaryFolder, fileName), result.ReadAllBytes());
            }
            catch (Exception exception)
            {
                // Every exception is logged and rethrown with its stack trace intact, so the
                // transaction's caller still sees it.
                _logger.ErrorException("Exception thrown while formatting service report.", exception);
                throw;
            }
            // The read's outcome is passed through unchanged to the workflow step.
            return transactionOutcome;
        }

        /// <summary>
        /// Transaction activity that only starts the device read, passing itself as the callback
        /// argument of ReadFile.
        /// </summary>
        private class GenerateServiceReportActivity : WorkflowTransactionActivityBase<IFile>
        {
            private readonly IDataChannel _dataChannel;
            private readonly ConfigurationFilesToUpload _filesToUpload;

            public GenerateServiceReportActivity(IDataChannel dataChannel,
                                                 ConfigurationFilesToUpload filesToUpload)
            {
                _dataChannel = dataChannel;
                _filesToUpload = filesToUpload;
            }

            protected override void Begin()
            {
                // CurrentFile is read when the transaction begins, so the path is whichever one
                // the cursor points at then. The read uses binary mode, no tolerance for a lost
                // connection, and debug-level logging.
                _dataChannel.FileTransfer.ReadFile(
                    _filesToUpload.CurrentFile,
                    this,
                    ReadFileMode.BinaryDataFile,
                    ConnectionLostTolerance.None,
                    NLog.LogLevel.Debug);
            }
        }
    }
}
