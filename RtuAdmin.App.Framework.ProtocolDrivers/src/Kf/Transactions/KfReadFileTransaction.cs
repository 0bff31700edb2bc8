/*
 * Execute registers three callbacks on a KfReqFile requester and then waits on an AutoResetEvent,
 * which OnReadFinished, OnProgress or Stop can signal. Results travel back through shared fields.
 * OnReadFinished stores the bytes in _readFile, and both it and a completed progress state set
 * _outcome, which Execute copies into its result after waking. Stop swaps in a null listener and
 * raises the cancel flag that the requester polls.
 */
using System;
using System.Threading;
using NLog;
using IxvoRio.NWorkflow;
using Zalnemex.Protocols.Kf.Kingfisher;
using Zalnemex.Utilities.Logging;
using ILogger = Zalnemex.Utilities.Logging.ILogger;
using RtuAdmin.App.Framework.DataChannels.TransactionChannels.FileTransfers;
using RtuAdmin.App.Framework.Files;
using RtuAdmin.App.Framework.Transactions;


namespace RtuAdmin.App.Framework.ProtocolDrivers.Kf.Transactions
{
    /// <summary>
    /// Reads a file from the unit through KfReqFile callbacks. Execute blocks until the read
    /// finishes, a completed progress state arrives, or Stop is called; a request that does not
    /// start fails at once.
    /// </summary>
    public class KfReadFileTransaction : BlockingOperationTransaction<IFile>
    {
        private readonly KfInitialiser _initialiser;
        private readonly LogLevel _logLevel;
        private readonly string _path;
        private readonly ReadFileMode _readFileMode;
        /// <summary>
        /// Starts unsignalled. Any one Set releases the single WaitOne in Execute, and a Set that
        /// arrives before the wait leaves the handle signalled, so the wait returns at once.
        /// </summary>
        private readonly AutoResetEvent _waitHandle = new AutoResetEvent(false);
        private bool _cancel;
        private ITransactionListener<IFile> _listener;
        /// <summary>
        /// Keeps its default value if Stop wakes Execute before any callback has set it.
        /// </summary>
        private Outcome _outcome;
        private IFile _readFile;


        public KfReadFileTransaction(KfInitialiser initialiser, string path, ITransactionListener<IFile> listener,
            ReadFileMode readFileMode, ILogger logger, LogLevel logLevel) : base(listener, "ReadFile", logger)
        {
            _initialiser = initialiser;
            _path = path;
            _listener = listener;
            _readFileMode = readFileMode;
            _logLevel = logLevel;
            // Placeholder returned when no data arrives, for example after a failed read.
            _readFile = new FileInMemory(new byte[0], "Empty file");
        }


        protected override BlockingMethodOutcome<IFile> Execute()
        {
            Logger.Log(_logLevel, "Reading file '{0}' from RTU.", _path);

            var kfFileRequester = new KfReqFile(_initialiser.KFProt, Logger);
            kfFileRequester.SetFinishDelegate(OnReadFinished);
            kfFileRequester.SetProgressDelegate(OnProgress);
            kfFileRequester.SetCancelDelegate(GetCancelledFlag);
            // Outcome and ReturnValue capture the fields' values at this point and are reassigned
            // after the wait, so only the early-failure return uses them as set here.
            var outcome = new BlockingMethodOutcome<IFile> {Message = "Done", Outcome = _outcome, ReturnValue = _readFile};

            // Returning here skips the wait, which only the callbacks or Stop can release.
            if (!kfFileRequester.Request(_path))
            {
                outcome.Outcome = (Outcome) TransactionOutcome.Failed;
                return outcome;
            }

            _waitHandle.WaitOne();

            // In this mode a Failed outcome becomes Succeeded with an empty file, while other
            // outcomes such as TimedOut pass through unchanged.
            if ((_readFileMode == ReadFileMode.IgnoreMissingFilesReadAsEmpty) &&
                (_outcome == (Outcome) TransactionOutcome.Failed))
            {
                _outcome = (Outcome) TransactionOutcome.Succeeded;
                // Writes zero bytes into _readFile, which is still the placeholder unless
                // OnReadFinished replaced it.
                _readFile.Write(new byte[0]);
            }

            outcome.Outcome = _outcome;
            outcome.ReturnValue = _readFile;
            return outcome;
        }


        public override void Stop()
        {
            lock (SyncRoot)
            {
                // Any later progress callbacks go to a listener that ignores them, so nothing more
                // reaches the caller.
                _listener = new NullTransactionListener<IFile>();
                // The requester reads this flag through GetCancelledFlag.
                _cancel = true;
                base.Stop();
                // Wakes Execute, which then returns whatever _outcome holds.
                _waitHandle.Set();
            }
        }


        private bool GetCancelledFlag()
        {
            return _cancel;
        }


        private void OnProgress(double percent, BaseSendReqFile.ProgressState progressstate, string message)
        {
            var converter = new ProgressStateConverter(progressstate);
            // Any state other than ReadInProgress ends the read; for example, ReadTimedOut sets
            // _outcome to TimedOut and wakes Execute.
            if (converter.Completed)
            {
                _outcome = converter.Outcome;
                _waitHandle.Set();
                return;
            }

            string progressStateText;
            // Below 1% two decimals are shown, so 0.456 logs "0.46%" while 42.31 logs "42.3%".
            if (percent < 1.0)
            {
                progressStateText = "{0:N2}% completed. State = {1}";
            }
            else
            {
                progressStateText = "{0:N1}% completed. State = {1}";
            }

            string logMessage = string.Format(progressStateText, percent, progressstate);
            Logger.Trace(logMessage);
            // Percent is scaled to a fraction for the listener, so 42.3 becomes 0.423.
            _listener.OnProgressUpdate(new TransactionProgress() {Message = logMessage, Progress = percent/100.0, State = TransactionState.InProgress});
        }


        private void OnReadFinished(byte[] data)
        {
            Logger.Log(_logLevel, "Read {0} bytes from '{1}'.", data.Length, _path);
            // Replaces the placeholder with the received bytes, named after the remote path.
            _readFile = new FileInMemory(data, _path);
            _outcome = (Outcome) TransactionOutcome.Succeeded;
            _waitHandle.Set();
        }
    }
}
