/*
 * Builds a separate protocol driver object graph on each Create, using an NDependencyInjection
 * SystemDefinition. It registers the logger, the device info and its timing, and the lower
 * driver's data channel. The protocol-specific subsystem supplies the transaction interfaces, the
 * controllers and the data stream. The three transaction channels and the driver are singletons
 * within that graph, and the lower IDataChannel is wrapped by ProtocolDriverDataChannel before
 * IProtocolDriver is resolved.
 */
using NDependencyInjection;
using NDependencyInjection.interfaces;
using RtuAdmin.App.Framework.DataChannels.TransactionChannels.DataLink;
using RtuAdmin.App.Framework.DataChannels.TransactionChannels.FileTransfers;
using RtuAdmin.App.Framework.DataChannels.TransactionChannels.SystemOperations;
using Zalnemex.Utilities.Logging;
using RtuAdmin.App.Framework.DataChannels;
using RtuAdmin.App.Framework.DataChannels.ProtocolDrivers;
using RtuAdmin.App.Framework.ModelLayer;
using RtuAdmin.App.Framework.StateControl;
using RtuAdmin.App.Framework.Transactions;
using ILogger = Zalnemex.Utilities.Logging.ILogger;

namespace RtuAdmin.App.Framework.DataChannels.ProtocolDrivers
{
    public class ProtocolDriverChannelFactory : IProtocolDriverChannelFactory
    {
        private readonly ICp30DeviceInfo _cp30DeviceInfo;
        private readonly IProtocolDriver _lowerProtocolDriver;
        private readonly ILogger _logger;
        private readonly ISubsystemBuilder _protocolDriverBuilder;
        private readonly string _protocolId;

        public ProtocolDriverChannelFactory(ISubsystemBuilder protocolDriverBuilder, string protocolId,
            ICp30DeviceInfo cp30DeviceInfo, IProtocolDriver lowerProtocolDriver, ILogger logger)
        {
            _protocolDriverBuilder = protocolDriverBuilder;
            _protocolId = protocolId;
            _cp30DeviceInfo = cp30DeviceInfo;
            _lowerProtocolDriver = lowerProtocolDriver;
            _logger = logger;
        }

        /// <summary>
        /// Each call creates a new SystemDefinition, so singletons are shared within one driver but
        /// never between drivers.
        /// </summary>
        public IProtocolDriver Create()
        {
            var system = new SystemDefinition();

            system.HasInstance(_logger).Provides<ILogger>();
            system.HasInstance(_cp30DeviceInfo).Provides<ICp30DeviceInfo>();
            // Timing is registered on its own so that components such as the transactions queue
            // can take IDeviceTimingInfo directly.
            system.HasInstance(_cp30DeviceInfo.Timing).Provides<IDeviceTimingInfo>();
            system.HasInstance(_lowerProtocolDriver.DataChannel).Provides<IDataChannel>();

            // Declares the outcome-listener broadcast, which the subsystem's controllers subscribe
            // to with ListensTo.
            system.Broadcasts<ITransactionOutcomeListener>();

            system.HasSubsystem(_protocolDriverBuilder)
                .Provides<IFileTransferTransactions>()
                .Provides<ISystemOperationTransactions>()
                .Provides<IConnectionTransactions>()
                .Provides<ITransactionsController>()
                .Provides<IDataLinkController>()
                .Provides<IDataStream>();

            system.HasSingleton<ConnectionTransactionsChannel>().Provides<IConnectionTransactionsChannel>();
            system.HasSingleton<FileTransactionsChannel>().Provides<IFileTransactionsChannel>();
            system.HasSingleton<SystemTransactionsChannel>().Provides<ISystemTransactionsChannel>();
            // The decorated instance is the lower driver's channel registered above; it reaches
            // ProtocolDriverDataChannel as its IDataChannel constructor argument.
            system.Decorate<IDataChannel>().With<ProtocolDriverDataChannel>();
            system.HasSingleton<ProtocolDriver>().Provides<IProtocolDriver>();

            return system.Get<IProtocolDriver>();
        }

        /// <summary>
        /// The protocol id passed to the constructor.
        /// </summary>
        public string Name
        {
            get { return _protocolId; }
        }
    }
}
