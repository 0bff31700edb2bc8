/*
 * Picks the channel factory used to talk to an RTU, either Kingfisher (KF) or SSH. The choice
 * comes from the supplied KfInitialiser when there is one and otherwise from the RTU project's
 * connection settings. The chosen protocol is recorded on the shared Cp30DeviceInfo updater before
 * any factory is built. When no initialiser is passed, one is built from the RTU, because both
 * factory types receive it.
 */
using RtuAdmin.App.Framework;
using RtuAdmin.App.Framework.DataChannels.ProtocolDrivers;
using RtuAdmin.App.Framework.ModelLayer;
using RtuAdmin.App.Framework.ModelLayer.Models;
using RtuAdmin.App.Framework.ProtocolDrivers.Kf;
using RtuAdmin.App.Framework.Security;
using RtuAdmin.Framework.Protocols.SSH;
using Zalnemex.Utilities;
using ILogger = Zalnemex.Utilities.Logging.ILogger;

namespace RtuAdmin.App.Protocols
{
    public class ProtocolDriverChannelFactoryFactory
    {
        private readonly Cp30DeviceInfo _cp30DeviceInfo;
        private readonly IAuthenticationService _authenticationService;
        private readonly ILogger _logger;

        public ProtocolDriverChannelFactoryFactory(Cp30DeviceInfo cp30DeviceInfo, IAuthenticationService authenticationService, ILogger logger)
        {
            _cp30DeviceInfo = cp30DeviceInfo;
            _authenticationService = authenticationService;
            _logger = logger;
        }

        public IProtocolDriverChannelFactory GetProtocolDriverChannelFactory(Rtu rtu, global::Zalnemex.Protocols.Kf.Kingfisher.KfInitialiser kfInitialiser)
        {
            bool useKf = false;
            ConnectionSetupParams setup;
            // With an initialiser, only its AlwaysUseKingfisher flag counts; the project's
            // connection type is read only when no initialiser is given and rtu is set, and with
            // neither one SSH is used.
            if (kfInitialiser != null)
            {
                useKf |= kfInitialiser.p.AlwaysUseKingfisher;
            }
            else if (rtu != null)
            {
                setup = new ConnectionSetupParams(rtu.Project.Database.TblProjectParam);
                useKf = setup.AlwaysUseKingfisher || setup.ConnectionType == ConnectionSetupType.Kingfisher;
            }

            // SSH needs an IP address, so without one the method logs and returns null; KF
            // proceeds even when the address is missing.
            if (!useKf && string.IsNullOrEmpty(_cp30DeviceInfo.IpAddress))
            {
                _logger.Info("No IP address selection. Operation cancelled.");
                return null;
            }

            _logger.Info("Using {0} protocol.", useKf ? "KF" : "SSH");
            _cp30DeviceInfo.Updater.SetProtocolBeingUsed(useKf ? _cp30DeviceInfo.KfProtocol : _cp30DeviceInfo.SshProtocol);

            var replacementFormatter = new KeyworkReplacementFormatter(_cp30DeviceInfo.Updater);

            if ((kfInitialiser == null) && (rtu != null))
            {
                // A passed-in initialiser is used as it is; otherwise one is built from the RTU
                // for the device's IP address, and it stays null when rtu is null.
                kfInitialiser = rtu.GetKingfisherInitialiser(_cp30DeviceInfo.IpAddress, null, null, 2, 3000);
            }

            IProtocolDriverChannelFactory channelFactory = GetDcpOverFtrProtocolDriverFactory(rtu);

            // A factory from GetDcpOverFtrProtocolDriverFactory takes precedence over both KF and
            // SSH.
            if (channelFactory != null)
            {
                return channelFactory;
            }

            if (useKf)
            {
                return new KfProtocolDriverChannelFactory(kfInitialiser, _cp30DeviceInfo, _logger);
            }

            // The SSH path builds a new session manager from the device info and the
            // authentication service for each factory it creates.
            var sessionManager = new SshNetSessionManager(_cp30DeviceInfo, _authenticationService, _logger);
            return new SshNetProtocolDriverChannelFactory<KfSystemOperationTransactions>(kfInitialiser, _logger, replacementFormatter, _cp30DeviceInfo, sessionManager);
        }

        private IProtocolDriverChannelFactory GetDcpOverFtrProtocolDriverFactory(Rtu rtu)
        {
            IProtocolDriverChannelFactory factory = null;

            return factory;
        }

        private ISeFtaModel GetFTAServer(Rtu rtu)
        {
            return null;
        }
    }
}
