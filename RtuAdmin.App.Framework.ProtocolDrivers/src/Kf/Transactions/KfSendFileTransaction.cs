/*
 * Uploads a file to a path on the unit over KF. Execute writes the file to a temporary disk file,
 * starts a KfSendFile transfer from that path, and waits until OnProgress reports a finished state
 * or Stop releases it. The outcome recorded by the progress callback is returned both as the
 * outcome and as the return value.
 */
using System;
using System.Threading;
using IxvoRio.NWorkflow;
using Zalnemex.Protocols.Kf.Kingfisher;
using Zalnemex.Utilities.Logging;
using RtuAdmin.App.Framework.Files;
using RtuAdmin.App.Framework.Transactions;


namespace RtuAdmin.App.Framework.ProtocolDrivers.Kf.Transactions
{
    public class KfSendFileTransaction : BlockingOperationTransaction<Outcome>
    {
        private readonly string _destinationPath;
        private readonly IFile _file;
        private readonly KfInitialiser _initialiser;
        private bool _cancel;
        private ITransactionListener<Outcome> _listener;
        private Outcome _outcome;
        private readonly AutoResetEvent _waitHandle = new AutoResetEvent(false);

        public KfSendFileTransaction(KfInitialiser initialiser, IFile file, string destinationPath, ITransactionListener<Outcome> listener, ILogger logger) : base(listener, "SendFile", logger)
        {
            _initialiser = initialiser;
            _file = file;
            _destinationPath = destinationPath;
            _listener = listener;
        }


        protected override BlockingMethodOutcome<Outcome> Execute()
        {
            Logger.Debug("Sending file to '{0}'.", _destinationPath);

            // The transfer reads from a disk path, so the contents are copied to a temporary file.
            // It is disposed only after the wait, so it stays available for the whole transfer.
            using (var tempFile = new TempFileOnDisk(_file))
            {
                var sendFile = new KfSendFile(_initialiser.KFProt, Logger);
                sendFile.SetProgressDelegate(OnProgress);
                sendFile.SetCancelDelegate(OnCancelled);
                // A send that does not start returns Failed immediately.
                if (!sendFile.Send(tempFile.Path, _destinationPath))
                {
                    return (Outcome) TransactionOutcome.Failed;
                }

                // Skips the wait if Stop has already run; otherwise Stop's Set can still release
                // it later.
                if (!_cancel)
                {
                    _waitHandle.WaitOne();
                }

                // After a Stop, _outcome keeps its default value unless a completed progress state
                // arrived first.
                return new BlockingMethodOutcome<Outcome>()
                {
                    Message = "Completed",
                    Outcome = _outcome,
                    ReturnValue = _outcome
                };
            }
        }

        public override void Stop()
        {
            lock (SyncRoot)
            {
                // Any progress callbacks after stopping go to a listener that ignores them.
                _listener = new NullTransactionListener<Outcome>();
                _cancel = true;
                _waitHandle.Set();
                base.Stop();
            }
        }


        /// <summary>
        /// Polled by KfSendFile, so Stop can end a transfer in progress.
        /// </summary>
        private bool OnCancelled()
        {
            return _cancel;
        }


        private void OnProgress(double percent, BaseSendReqFile.ProgressState progressstate, string message)
        {
            var converter = new ProgressStateConverter(progressstate);
            // Any state other than ReadInProgress is final; for example, ReadCompleted sets
            // Succeeded and wakes Execute.
            if (converter.Completed)
            {
                _outcome = converter.Outcome;
                _waitHandle.Set();
                return;
            }

            string progressStateText;
            // Below 1% two decimals are shown, so 0.25 logs "0.25% completed." while 57.88 logs
            // "57.9% completed.".
            if (percent < 1.0)
            {
                progressStateText = "{0:N2}% completed.";
            }
            else
            {
                progressStateText = "{0:N1}% completed.";
            }

            string logMessage = string.Format(progressStateText, percent, progressstate);
            Logger.Trace(logMessage);
            // Percent is scaled to a fraction for the listener, so 57.88 becomes 0.5788.
            _listener.OnProgressUpdate(new TransactionProgress() {Message = logMessage, Progress = percent/100.0, State = TransactionState.InProgress});
        }
    }
}
