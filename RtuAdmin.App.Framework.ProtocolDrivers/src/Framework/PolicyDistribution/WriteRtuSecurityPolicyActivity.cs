/*
 * Sends the configuration's PolicyCipherFile to the RTU's SecurityPolicyPath over the data channel
 * and reports how the transfer ended. Begin hands this object to SendFile as the transaction
 * listener. OnCompleted then copies the transaction's outcome into _result before telling the
 * activity listener, so End returns that outcome.
 */
namespace RtuAdmin.App.Framework.ProtocolDrivers.Framework.PolicyDistribution
{
    using App.Framework.DataChannels;
    using App.Framework.DataChannels.TransactionChannels.FileTransfers;
    using App.Framework.ModelLayer;
    using App.Framework.Transactions;
    using App.Utilities;
    using IxvoRio.NWorkflow;
    using global::Zalnemex.Utilities.Logging;


    public class WriteRtuSecurityPolicyActivity : ITransactionActivity<Outcome>, ITransactionListener<Outcome>
    {
        private readonly RtuConfigurationData _rtuConfigurationData;
        private readonly ICp30DeviceInfo _cp30DeviceInfo;
        private readonly IDataChannel _dataChannel;
        private readonly IClock _clock;
        private readonly ILogger _logger;
        private IActivityListener<Outcome> _listener;
        private Outcome _result;


        public WriteRtuSecurityPolicyActivity(RtuConfigurationData rtuConfigurationData, ICp30DeviceInfo cp30DeviceInfo,
            IDataChannel dataChannel, IClock clock, ILogger logger)
        {
            _rtuConfigurationData = rtuConfigurationData;
            _cp30DeviceInfo = cp30DeviceInfo;
            _dataChannel = dataChannel;
            _clock = clock;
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
            _dataChannel.FileTransfer.SendFile(_rtuConfigurationData.PolicyCipherFile,
                _cp30DeviceInfo.SecurityPolicyPath, this, ConnectionLostTolerance.Unexpected);
        }

        public Outcome Value { get; private set; }

        void ITransactionListener<Outcome>.OnCompleted(TransactionResult<Outcome> value)
        {
            // The outcome is passed through as it is, including Undefined, which
            // PostConnectRtuPolicyUpdateActivity maps to Succeeded.
            _result = value.Outcome;
            _listener.OnCompleted(this);
        }

        /// <summary>
        /// Transfer progress is dropped rather than forwarded.
        /// </summary>
        void ITransactionListener<Outcome>.OnProgressUpdate(TransactionProgress value)
        {
        }
    }
}
