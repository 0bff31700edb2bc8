/*
 * Creates TCP protocol drivers under the name "TCP". Each Create call builds a new general
 * ProtocolDriverChannelFactory from a new TcpProtocolDriverBuilder, the stored device info and a
 * NullProtocolDriver, then returns whatever that factory creates. All drivers share one parameters
 * object and one "TCP" child logger.
 */
using Zalnemex.Utilities.Logging;
using RtuAdmin.App.Framework.DataChannels;
using RtuAdmin.App.Framework.DataChannels.ProtocolDrivers;
using RtuAdmin.App.Framework.ModelLayer;

namespace RtuAdmin.Framework.Protocol.Tcp
{
    public class TcpProtocolDriverChannelFactory : IProtocolDriverChannelFactory
    {
        private readonly TcpConnectionParameters _parameters;
        private readonly Cp30DeviceInfo _cp30DeviceInfo;
        private readonly ILogger _logger;

        public TcpProtocolDriverChannelFactory(TcpConnectionParameters parameters, Cp30DeviceInfo cp30DeviceInfo, ILogger logger)
        {
            _parameters = parameters;
            _cp30DeviceInfo = cp30DeviceInfo;
            _logger = logger.GetChild("TCP");
        }

        public IProtocolDriver Create()
        {
            return new ProtocolDriverChannelFactory(new TcpProtocolDriverBuilder(_parameters), Name, _cp30DeviceInfo, new NullProtocolDriver(_logger), _logger).Create();
        }

        public string Name
        {
            get { return "TCP"; }
        }
    }
}
