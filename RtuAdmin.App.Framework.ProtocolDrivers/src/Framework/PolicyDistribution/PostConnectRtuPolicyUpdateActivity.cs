/*
 * Sends the locally held policy cipher file to the RTU after connection. When the RTU has no data
 * folder, Begin completes at once with Succeeded. Otherwise it starts a
 * WriteRtuSecurityPolicyActivity, built with the data channel from SetContext, and registers this
 * object as its listener. Progress from that write is forwarded to the listener given to Begin,
 * and the write's completion is mapped to this activity's outcome before that listener is told.
 */
namespace RtuAdmin.App.Framework.ProtocolDrivers.Framework.PolicyDistribution
{
    using App.Framework.DataChannels;
    using App.Framework.DataChannels.Workflows;
    using App.Framework.ModelLayer;
    using App.Utilities;
    using IxvoRio.NWorkflow;
    using IxvoRio.NWorkflow.ProgressMonitoring;
    using global::Zalnemex.Utilities.Logging;


    public class PostConnectRtuPolicyUpdateActivity : IPostconnectActivity, IActivityListener<Outcome>, IStepProgressListener
    {
        private readonly ICp30DeviceInfo _cp30DeviceInfo;
        private readonly ILogger _logger;
        private readonly RtuConfigurationData _rtuConfiguration;
        private readonly IClock _clock;
        /// <summary>
        /// Assigned by SetContext, which has to come before Begin because the write activity is
        /// built with this value.
        /// </summary>
        private IDataChannel _dataChannel;
        private IActivityListener<Outcome> _listener;
        private Outcome _result;

        public PostConnectRtuPolicyUpdateActivity(ICp30DeviceInfo cp30DeviceInfo, RtuConfigurationData rtuConfiguration,
            IClock clock, ILogger logger)
        {
            _cp30DeviceInfo = cp30DeviceInfo;
            _rtuConfiguration = rtuConfiguration;
            _clock = clock;
            _logger = new DebugOnlyLogger(logger.GetChild("PostConn.RtuPolicyUpdate"));
            SyncRoot = new object();
        }

        void IStepProgressListener.OnProgress(string stepName, IProgress progress)
        {
            _listener.OnProgress(stepName, progress);
        }

        void IActivityListener<Outcome>.OnProgress(IActivityProgress progress)
        {
            _listener.OnProgress(progress);
        }

        /// <summary>
        /// An inner outcome of Undefined is reported as Succeeded; any other value, such as Failed,
        /// passes through unchanged.
        /// </summary>
        void IActivityListener<Outcome>.OnCompleted(IActivity<Outcome> activity)
        {
            _result = activity.End();
            if (_result == Outcome.Undefined)
            {
                _result = Outcome.Succeeded;
            }
            _listener.OnCompleted(this);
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
            if (!_rtuConfiguration.RtuHasDataFolder)
            {
                _logger.Trace("RTU does not support security policies");
                _result = Outcome.Succeeded;
                listener.OnCompleted(this);
                return;
            }
            _logger.Trace("Writing");
            _listener = listener;
            // The file sent is the configuration's PolicyCipherFile, which the read activity in
            // this folder fills after a successful read.
            new WriteRtuSecurityPolicyActivity(_rtuConfiguration, _cp30DeviceInfo, _dataChannel, _clock, _logger).Begin(this);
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
            get { return "PostConnDataWrite"; }
        }

        #endregion
    }
}
