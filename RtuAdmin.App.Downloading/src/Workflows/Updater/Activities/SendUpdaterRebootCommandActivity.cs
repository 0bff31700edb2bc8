/*
 * Workflow activity that writes a reboot command to the updater's feedback file on the RTU. The
 * command file is kept in the brand's config folder, is created with "299 Reboot command" the
 * first time, and is reused after that. The RTU reboots and drops the connection, so a nested
 * decorator rewrites every transfer result to Continue before it reaches this activity.
 */
using System.IO;
using IxvoRio.NWorkflow;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Framework.DataChannels;
using RtuAdmin.App.Framework.DataChannels.TransactionChannels.FileTransfers;
using RtuAdmin.App.Framework.Files;
using RtuAdmin.App.Framework.ModelLayer;
using RtuAdmin.App.Framework.Transactions;
using RtuAdmin.App.RtuManagement.Tools;


namespace RtuAdmin.App.Downloading.Workflows.Updater.Activities
{
    /// <summary>
    /// Sends the reboot command via a file to the CP30updater application on an attached RTU.
    /// When the RTU reboots the CP30updater application will reboot the RTU when the file has been updater.
    /// </summary>
    public class SendUpdaterRebootCommandActivity : WorkflowTransactionActivityBase<Outcome>
    {
        /// <summary>
        /// The brand name selects which config folder holds the cached command file.
        /// </summary>
        private readonly BrandName _brandName;
        private readonly Cp30UpdaterInfo _cp30Updater;
        private readonly IDataChannel _dataChannel;

        public SendUpdaterRebootCommandActivity(IDataChannel dataChannel, Cp30UpdaterInfo cp30Updater, BrandName brandName)
        {
            _dataChannel = dataChannel;
            _cp30Updater = cp30Updater;
            _brandName = brandName;
        }

        protected override void Begin()
        {
            var rebootCommandFile = GetFlagFile();
            // The decorator wraps this activity as the listener, so a transfer broken by the
            // reboot still completes as Continue.
            _dataChannel.FileTransfer.SendFile(rebootCommandFile, _cp30Updater.UpdaterFeedbackFilePath, new AllwaysPassTransactionListenerDecorator(this), ConnectionLostTolerance.SupportInTransactionOnly);
        }

        private IFile GetFlagFile()
        {
            var configFolder = new DynamicSettings((string)_brandName).GetConfigFolder();

            var filepath = Path.Combine(configFolder, "rebootCommand.tmp");
            // The file is written only when it is absent. An existing file is sent unchanged,
            // whatever it contains.
            if (!File.Exists(filepath))
            {
                File.WriteAllText(filepath, "299 Reboot command");
            }

            return new FileOnDisk(filepath, "Reboot command");
        }

        /// <summary>
        /// Drops connected when system reboots, so allwaying pass.
        /// </summary>
        private class AllwaysPassTransactionListenerDecorator : ITransactionListener<Outcome>
        {
            /// <summary>
            /// The listener that receives the rewritten results, which is the activity itself.
            /// </summary>
            private readonly ITransactionListener<Outcome> _inner;

            public AllwaysPassTransactionListenerDecorator(ITransactionListener<Outcome> inner)
            {
                _inner = inner;
            }

            #region ITransactionListener<Outcome> Members

            public void OnCompleted(TransactionResult<Outcome> value)
            {
                // Keeps the transaction, message and value, and replaces only the outcome with
                // Continue.
                _inner.OnCompleted(new TransactionResult<Outcome>(value.Transaction, Outcome.Continue, value.Message, value.Value));
            }

            public void OnProgressUpdate(TransactionProgress value)
            {
                // Progress is forwarded unchanged.
                _inner.OnProgressUpdate(value);
            }

            #endregion
        }
    }
}
