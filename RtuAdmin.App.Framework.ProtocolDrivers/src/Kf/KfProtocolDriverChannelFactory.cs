/*
 * Creates the KF protocol driver. It hands a KfProtocolDriverBuilder over the shared KfInitialiser
 * to the generic ProtocolDriverChannelFactory, together with the Cp30 device info, a
 * NullProtocolDriver and the logger.
 */
using RtuAdmin.App.Framework.DataChannels;
using RtuAdmin.App.Framework.DataChannels.ProtocolDrivers;
using RtuAdmin.App.Framework.ModelLayer;
using Zalnemex.Protocols.Kf.Kingfisher;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.App.Framework.ProtocolDrivers.Kf
{
    public class KfProtocolDriverChannelFactory : IProtocolDriverChannelFactory
    {
        private readonly Cp30DeviceInfo _cp30DeviceInfo;
        private readonly KfInitialiser _kfInitialiser;
        private readonly ILogger _logger;

        public KfProtocolDriverChannelFactory(KfInitialiser kfInitialiser, Cp30DeviceInfo cp30DeviceInfo, ILogger logger)
        {
            _kfInitialiser = kfInitialiser;
            _cp30DeviceInfo = cp30DeviceInfo;
            // Name is a fixed expression-bodied property, so it already reads KF here in the
            // constructor and names the child logger.
            _logger = logger.GetChild(Name);
        }

        public IProtocolDriver Create()
        {
            var builder = new KfProtocolDriverBuilder(_kfInitialiser);
            // Each call constructs a new builder and a new generic factory before asking it to
            // create the driver.
            return new ProtocolDriverChannelFactory(builder, Name, _cp30DeviceInfo, new NullProtocolDriver(_logger), _logger).Create();
        }

        public string Name => "KF";
    }
}
