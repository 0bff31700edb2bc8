/*
 * Creates SSH protocol driver channels named "SSH". Each Create call builds a fresh component
 * builder and a null protocol driver, then passes them with the device information and logger to
 * the general channel factory. The session manager given to the constructor is shared by every
 * channel created this way.
 */
namespace RtuAdmin.Framework.Protocols.SSH
{
    using App.Framework.DataChannels;
    using App.Framework.DataChannels.ProtocolDrivers;
    using App.Framework.DataChannels.TransactionChannels.SystemOperations;
    using App.Framework.ModelLayer;
    using NDependencyInjection.interfaces;
    using global::Zalnemex.Protocols.Kf.Kingfisher;
    using global::Zalnemex.Utilities.Logging;

    public class SshNetProtocolDriverChannelFactory<T> : IProtocolDriverChannelFactory where T : ISystemOperationTransactions
    {
        private readonly Cp30DeviceInfo _cp30DeviceInfo;
        private readonly KeyworkReplacementFormatter _keywordFormatter;
        private readonly SshNetSessionManager _sshNetSessionManager;
        private readonly KfInitialiser _kfInitialiser;
        private readonly ILogger _logger;

        public SshNetProtocolDriverChannelFactory(KfInitialiser kfInitialiser, ILogger logger, KeyworkReplacementFormatter keywordFormatter, Cp30DeviceInfo cp30DeviceInfo, SshNetSessionManager sshNetSessionManager)
        {
            _kfInitialiser = kfInitialiser;
            _keywordFormatter = keywordFormatter;
            _sshNetSessionManager = sshNetSessionManager;
            _cp30DeviceInfo = cp30DeviceInfo;
            // Name is a constant, so reading it here before the other setup is complete gives a
            // child logger named "SSH".
            _logger = logger.GetChild(Name);
        }

        public IProtocolDriver Create()
        {
            var dependencyResolverBuilder = new SshNetProtocolDriverBuilder<T>(_kfInitialiser, _keywordFormatter, _sshNetSessionManager);
            // The driver slot gets a null driver; SSH work goes through the transaction channels
            // that the builder registers.
            var protocolDriver = new NullProtocolDriver(_logger);

            var protocolDriverFactory = new ProtocolDriverChannelFactory(dependencyResolverBuilder, Name, _cp30DeviceInfo, protocolDriver, _logger);

            return protocolDriverFactory.Create();
        }

        public string Name
        {
            get { return "SSH"; }
        }
    }
}
