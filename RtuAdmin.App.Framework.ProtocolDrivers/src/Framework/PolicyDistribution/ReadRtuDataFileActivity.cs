/*
 * Reads one file from the RTU at a given path through the data channel's file transfer and exposes
 * it as Value. Begin stores the listener and starts ReadFile with this object as the transaction
 * listener. The transaction's OnCompleted then sets the outcome and value and completes the
 * activity. Failures are normalised to Failed and reported to the workflow report listener.
 */
namespace RtuAdmin.App.Framework.ProtocolDrivers.Framework.PolicyDistribution
{
    using App.Framework.DataChannels;
    using App.Framework.DataChannels.TransactionChannels;
    using App.Framework.DataChannels.TransactionChannels.FileTransfers;
    using App.Framework.Files;
    using App.Framework.Models;
    using App.Framework.Transactions;
    using NLog;
    using IxvoRio.NWorkflow;
    using global::Zalnemex.Utilities.Logging;
    using ILogger = global::Zalnemex.Utilities.Logging.ILogger;


    public class ReadRtuDataFileActivity : ITransactionActivity<IFile>,
        ITransactionListener<IFile>
    {
        private readonly IDataChannel _dataChannel;
        private readonly ILogger _logger;
        private readonly string _path;
        private readonly ReadFileMode _readFileMode;
        private readonly IWorkflowReportListener _reportListener;
        private IActivityListener<Outcome> _listener;
        private Outcome _result;

        public ReadRtuDataFileActivity(string path, IWorkflowReportListener reportListener, IDataChannel dataChannel,
            ReadFileMode readFileMode, ILogger logger)
        {
            _path = path;
            _reportListener = reportListener;
            _dataChannel = dataChannel;
            _readFileMode = readFileMode;
            _logger = logger;
            SyncRoot = new object();
        }

        public void Cancel()
        {
        }

        public void OnEvent(dynamic value)
        {
        }

        public dynamic SyncRoot { get; private set; }

        public Outcome End()
        {
            return _result;
        }

        public void Begin(IActivityListener<Outcome> listener)
        {
            _listener = listener;
            // ConnectionLostTolerance.Unexpected and LogLevel.Trace are fixed here; only the path
            // and the read mode come from the constructor.
            _dataChannel.FileTransfer.ReadFile(_path, this, _readFileMode,
                ConnectionLostTolerance.Unexpected,
                LogLevel.Trace);
        }

        public IFile Value { get; private set; }

        void ITransactionListener<IFile>.OnCompleted(TransactionResult<IFile> value)
        {
            _result = value.Outcome;
            Value = value.Value;
            // Any outcome other than Succeeded, Undefined included, becomes Failed with Value
            // null, so callers can test the outcome alone before touching Value.
            if (_result != Outcome.Succeeded)
            {
                Value = null;
                _result = Outcome.Failed;
                _reportListener.Report(new WorkflowReport
                    {
                        Message = "~Unable to read from the RTU",
                        Outcome = Outcome.Failed
                    });
            }
            _listener.OnCompleted(this);
        }

        /// <summary>
        /// Transfer progress is not forwarded to the activity listener.
        /// </summary>
        void ITransactionListener<IFile>.OnProgressUpdate(TransactionProgress value)
        {
        }
    }
}
