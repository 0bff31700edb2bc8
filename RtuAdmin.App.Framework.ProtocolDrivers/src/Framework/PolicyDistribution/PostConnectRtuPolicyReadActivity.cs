/*
 * Reads the security policy file from the RTU after connection and copies its bytes into the
 * configuration's PolicyCipherFile. When the RTU has no data folder, Begin skips the read and
 * succeeds at once. Otherwise it builds a nested RtuPolicy, which runs a ReadRtuDataFileActivity
 * on the device's SecurityPolicyPath over the data channel given to SetContext. When that read
 * completes, RtuPolicy keeps the outcome and file and calls back into this class, which copies the
 * bytes, turns any exception into a Failed outcome with a report, and then notifies the listener
 * given to Begin. SetContext must run before Begin, because the channel is captured when RtuPolicy
 * is built.
 */
namespace RtuAdmin.App.Framework.ProtocolDrivers.Framework.PolicyDistribution
{
    using System;
    using App.Framework.DataChannels;
    using App.Framework.DataChannels.TransactionChannels.FileTransfers;
    using App.Framework.DataChannels.Workflows;
    using App.Framework.Files;
    using App.Framework.ModelLayer;
    using App.Framework.Models;
    using App.Framework.Transactions;
    using IxvoRio.NWorkflow;
    using IxvoRio.NWorkflow.ProgressMonitoring;
    using global::Zalnemex.Utilities.Logging;


    public class PostConnectRtuPolicyReadActivity : IPostconnectActivity, IActivityListener<PostConnectRtuPolicyReadActivity.RtuPolicy>
    {
        private readonly ICp30DeviceInfo _cp30DeviceInfo;
        private readonly ILogger _logger;
        private readonly IWorkflowReportListener _reportListener;
        private readonly RtuConfigurationData _rtuConfiguration;
        /// <summary>
        /// Null until SetContext is called; Begin passes whatever is held here into the read, so
        /// the order of the two calls matters.
        /// </summary>
        private IDataChannel _dataChannel;
        private IActivityListener<Outcome> _listener;
        /// <summary>
        /// Returned by End; set either on Begin's skip path or in OnCompleted, where a failed copy
        /// overrides the read's own outcome.
        /// </summary>
        private Outcome _result;
        private RtuPolicy _rtuPolicy;

        public PostConnectRtuPolicyReadActivity(ICp30DeviceInfo cp30DeviceInfo, IWorkflowReportListener reportListener,
            RtuConfigurationData rtuConfiguration, ILogger logger)
        {
            _cp30DeviceInfo = cp30DeviceInfo;
            _reportListener = reportListener;
            _rtuConfiguration = rtuConfiguration;
            _logger = new DebugOnlyLogger(logger.GetChild("PostConn.PolicyRead"));
            SyncRoot = new object();
        }

        void IStepProgressListener.OnProgress(string stepName, IProgress progress)
        {
            _listener.OnProgress(stepName, progress);
        }

        /// <summary>
        /// Reached through RtuPolicy wrapping itself in a NullActivity, so activity.End() here ends
        /// that wrapper; the real outcome and file are taken from _rtuPolicy.
        /// </summary>
        void IActivityListener<RtuPolicy>.OnCompleted(IActivity<RtuPolicy> activity)
        {
            activity.End();
            _result = _rtuPolicy.Outcome;
            try
            {
                // The && short-circuits, so CipherFile, which is null after a failed read, is only
                // touched on success; a successful read of an empty file leaves PolicyCipherFile
                // unchanged.
                if (_result == Outcome.Succeeded && _rtuPolicy.CipherFile.Length > 0)
                {
                    _rtuConfiguration.PolicyCipherFile.Write(_rtuPolicy.CipherFile.ReadAllBytes());
                }
            }
            catch (Exception e)
            {
                // Any exception while reading the RTU file or writing the local copy lands here
                // and turns an otherwise successful read into Failed, with a report asking for a
                // factory reset.
                _logger.ErrorException("Exception reading policy from RTU.", e);
                _reportListener.Report(new WorkflowReport
                    {
                        Message = "~The RTU has corrupt files. A factory reset is required.",
                        Outcome = Outcome.Failed
                    });
                _result = Outcome.Failed;
            }
            // Logs the length of the stored copy, which after a skipped or failed write is
            // whatever it held before.
            _logger.Trace("Read {0} bytes.", _rtuConfiguration.PolicyCipherFile.Length);
            _listener.OnCompleted(this);
        }

        void IActivityListener<RtuPolicy>.OnProgress(IActivityProgress progress)
        {
            _listener.OnProgress(progress);
        }

        #region Implementation of IActivity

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
            // Without a data folder the listener is completed synchronously, before Begin returns,
            // and _listener is left unset.
            if (!_rtuConfiguration.RtuHasDataFolder)
            {
                _logger.Trace("RTU does not support security policies");
                _result = Outcome.Succeeded;
                listener.OnCompleted(this);
                return;
            }
            _logger.Trace("Reading");
            _listener = listener;
            _rtuPolicy = new RtuPolicy(_cp30DeviceInfo, _reportListener, _dataChannel, this, _logger);
            _rtuPolicy.BeginGet();
        }

        #endregion

        #region Implementation of IPostconnectActivity

        Outcome IPostconnectActivity.SetContext(IDataChannel dataChannel)
        {
            _dataChannel = dataChannel;
            return Outcome.Succeeded;
        }

        string IPostconnectActivity.Name
        {
            get { return "PostConnDataRead"; }
        }

        #endregion

        /// <summary>
        /// Adapts the outcome-based ReadRtuDataFileActivity to the outer class's typed listener,
        /// holding the outcome and file until the outer OnCompleted reads them.
        /// </summary>
        private class RtuPolicy : IActivityListener<Outcome>
        {
            private readonly IActivityListener<PostConnectRtuPolicyReadActivity.RtuPolicy> _listener;
            private readonly ITransactionActivity<IFile> _readActivity;

            public RtuPolicy(ICp30DeviceInfo cp30DeviceInfo, IWorkflowReportListener reportListener,
                IDataChannel dataChannel, IActivityListener<PostConnectRtuPolicyReadActivity.RtuPolicy> listener,
                ILogger logger)
            {
                _listener = listener;
                // Stays Undefined until the inner read completes.
                Outcome = Outcome.Undefined;
                _readActivity = new ReadRtuDataFileActivity(cp30DeviceInfo.SecurityPolicyPath, reportListener, dataChannel,
                    ReadFileMode.ReadOnly, logger);
            }

            public IFile CipherFile { get; private set; }

            public Outcome Outcome { get; private set; }

            /// <summary>
            /// Progress from the inner read is dropped here, so the outer listener receives none
            /// during the file transfer.
            /// </summary>
            public void OnProgress(string stepName, IProgress progress)
            {
            }

            public void OnProgress(IActivityProgress progress)
            {
            }

            public void OnCompleted(IActivity<Outcome> activity)
            {
                Outcome = activity.End();
                CipherFile = _readActivity.Value;
                _listener.OnCompleted(new NullActivity<PostConnectRtuPolicyReadActivity.RtuPolicy>(this));
            }

            public void BeginGet()
            {
                _readActivity.Begin(this);
            }
        }
    }
}
