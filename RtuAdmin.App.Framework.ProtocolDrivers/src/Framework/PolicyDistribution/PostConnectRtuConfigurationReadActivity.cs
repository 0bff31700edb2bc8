/*
 * Post-connect step that reads the RTU configuration file, at the path given by the device info,
 * into the shared RtuConfigurationData. Begin creates a nested RtuFile, which runs a text-mode
 * ReadRtuDataFileActivity. When that read finishes, RtuFile records the outcome and the file, then
 * calls back through a NullActivity that wraps it. The outer OnCompleted copies a non-empty
 * successful read into the configuration file and reports to the workflow listener. SetContext
 * must be called before Begin, since the channel is captured when RtuFile is created.
 */
using IxvoRio.NWorkflow;
using IxvoRio.NWorkflow.ProgressMonitoring;
using RtuAdmin.App.Framework.DataChannels;
using RtuAdmin.App.Framework.DataChannels.TransactionChannels.FileTransfers;
using RtuAdmin.App.Framework.DataChannels.Workflows;
using RtuAdmin.App.Framework.Files;
using RtuAdmin.App.Framework.ModelLayer;
using RtuAdmin.App.Framework.Models;
using RtuAdmin.App.Framework.Transactions;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.App.Framework.ProtocolDrivers.Framework.PolicyDistribution
{
    public class PostConnectRtuConfigurationReadActivity : IPostconnectActivity, IActivityListener<PostConnectRtuConfigurationReadActivity.RtuFile>
    {
        private readonly ICp30DeviceInfo _cp30DeviceInfo;
        private readonly ILogger _logger;
        private readonly IWorkflowReportListener _reportListener;
        private readonly RtuConfigurationData _rtuConfiguration;
        private IDataChannel _dataChannel;
        private IActivityListener<Outcome> _listener;
        private Outcome _result;
        private RtuFile _rtuFileRead;

        public PostConnectRtuConfigurationReadActivity(ICp30DeviceInfo cp30DeviceInfo,
            IWorkflowReportListener reportListener,
            RtuConfigurationData rtuConfiguration, ILogger logger)
        {
            _cp30DeviceInfo = cp30DeviceInfo;
            _reportListener = reportListener;
            _rtuConfiguration = rtuConfiguration;
            _logger = new DebugOnlyLogger(logger.GetChild("PostConn.RtuPolicyRead"));
            SyncRoot = new object();
        }

        void IStepProgressListener.OnProgress(string stepName, IProgress progress)
        {
            _listener.OnProgress(stepName, progress);
        }

        void IActivityListener<RtuFile>.OnCompleted(IActivity<RtuFile> activity)
        {
            // The outcome and the file are taken from _rtuFileRead rather than from the value the
            // wrapper's End returns.
            activity.End();
            _result = _rtuFileRead.Outcome;

            // An empty successful read leaves the configuration file untouched, and so does any
            // outcome other than Success.
            if ((_result == Outcome.Success) && (_rtuFileRead.File.Length > 0))
            {
                _rtuConfiguration.ConfigurationFile.Write(_rtuFileRead.File.ReadAllBytes());
            }
            // A failed read becomes Success, so a failed read does not make this step fail. Other
            // outcomes, such as Canceled, which is RtuFile's starting value, pass through
            // unchanged.
            if (_result == Outcome.Failed)
            {
                _result = Outcome.Success;
            }
            // Logs the length held by the shared file. After an empty or unsuccessful read, this
            // is not a count of newly read bytes.
            _logger.Trace("Read {0} bytes.", _rtuConfiguration.ConfigurationFile.Length);
            _listener.OnCompleted(this);
        }

        void IActivityListener<RtuFile>.OnProgress(IActivityProgress progress)
        {
            _listener.OnProgress(progress);
        }

        public void Cancel()
        {
        }

        public void OnEvent(object value)
        {
        }

        public object SyncRoot { get; private set; }

        public Outcome End()
        {
            return _result;
        }

        public void Begin(IActivityListener<Outcome> listener)
        {
            _logger.Debug("Reading RTU configuration file.");
            _listener = listener;
            _rtuFileRead = new RtuFile(_cp30DeviceInfo, _reportListener, _dataChannel, this, _logger);
            _rtuFileRead.BeginGet();
        }

        Outcome IPostconnectActivity.SetContext(IDataChannel dataChannel)
        {
            _dataChannel = dataChannel;
            return Outcome.Success;
        }

        string IPostconnectActivity.Name
        {
            get { return "PostConnDataRead1"; }
        }

        /// <summary>
        /// Wraps one file read and keeps its outcome and file for the outer activity. Outcome stays
        /// Canceled until the read reports back.
        /// </summary>
        private class RtuFile : IActivityListener<Outcome>
        {
            private readonly IActivityListener<RtuFile> _listener;
            private readonly ITransactionActivity<IFile> _readActivity;

            public RtuFile(ICp30DeviceInfo cp30DeviceInfo, IWorkflowReportListener reportListener,
                IDataChannel dataChannel, IActivityListener<RtuFile> listener, ILogger logger)
            {
                _listener = listener;
                Outcome = Outcome.Canceled;
                _readActivity = new ReadRtuDataFileActivity(cp30DeviceInfo.ConfigurationFilePath, reportListener,
                    dataChannel, ReadFileMode.Text, logger);
            }

            public IFile File { get; private set; }
            public Outcome Outcome { get; private set; }

            public void OnProgress(string stepName, IProgress progress)
            {
            }

            public void OnProgress(IActivityProgress progress)
            {
            }

            public void OnCompleted(IActivity<Outcome> activity)
            {
                Outcome = activity.End();
                File = _readActivity.Value;
                // Notifies the outer activity with a NullActivity wrapping this instance, so that
                // the outer activity receives it as an IActivity<RtuFile>.
                _listener.OnCompleted(new NullActivity<RtuFile>(this));
            }

            public void BeginGet()
            {
                _readActivity.Begin(this);
            }
        }
    }
}
