/*
 * Registers the data channel subsystem in a dependency-injection system definition. A nested
 * builder creates one protocol driver through the factory and registers its channel and stream. It
 * also registers the "open channel" transaction singletons. The outer builder exports four
 * interfaces from that nested subsystem, adds the transaction channel singletons, and decorates
 * IDataChannel with DataChannel. Consumers therefore get DataChannel wrapping the driver's own
 * channel.
 */
using NDependencyInjection.interfaces;
using Zalnemex.Utilities.Logging;
using RtuAdmin.App.Framework.DataChannels.ProtocolDrivers;
using RtuAdmin.App.Framework.DataChannels.TransactionChannels.FileTransfers;
using RtuAdmin.App.Framework.DataChannels.TransactionChannels.SystemOperations;

namespace RtuAdmin.App.Framework.DataChannels
{
    public class DataChannelBuilder : ISubsystemBuilder
    {
        private readonly ILogger _logger;
        private readonly IProtocolDriverChannelFactory _protocolDriverFactory;

        public DataChannelBuilder(IProtocolDriverChannelFactory protocolDriverFactory, ILogger logger)
        {
            _logger = logger.GetChild("DataChannel");
            _protocolDriverFactory = protocolDriverFactory;
        }

        public void Build(ISystemDefinition system)
        {
            // The child logger is registered, so components resolved in this subsystem log under
            // it.
            system.HasInstance(_logger).Provides<ILogger>();

            // Only the four listed interfaces are exported from the nested subsystem; its
            // IProtocolDriver registration is not among them.
            system.HasSubsystem(new DataChannelInteropBuilder(_protocolDriverFactory)).Provides<IFileTransferTransactions>().Provides<ISystemOperationTransactions>().Provides<IDataChannel>().Provides<IDataStream>();

            system.HasSingleton<FileTransactionsChannel>().Provides<IFileTransactionsChannel>();
            system.HasSingleton<SystemTransactionsChannel>().Provides<ISystemTransactionsChannel>();
            // DataChannel receives the IDataChannel registered before decoration, here the
            // driver's channel, as its innerDataChannel.
            system.Decorate<IDataChannel>().With<DataChannel>();
        }

        private class DataChannelInteropBuilder : ISubsystemBuilder
        {
            private readonly IProtocolDriverChannelFactory _protocolDriverFactory;

            public DataChannelInteropBuilder(IProtocolDriverChannelFactory protocolDriverFactory)
            {
                _protocolDriverFactory = protocolDriverFactory;
            }

            public void Build(ISystemDefinition system)
            {
                // The factory is called once per Build, so each built subsystem gets its own
                // driver.
                var driver = _protocolDriverFactory.Create();
                system.HasInstance(driver).Provides<IProtocolDriver>();
                system.HasInstance(driver.DataChannel).Provides<IDataChannel>();
                system.HasInstance(driver.DataStream).Provides<IDataStream>();
                system.HasSingleton<FileTransfersOpenChannel>().Provides<IFileTransferTransactions>();
                system.HasSingleton<SystemOperationTransactionsOpenChannel>().Provides<ISystemOperationTransactions>();
            }
        }
    }
}
