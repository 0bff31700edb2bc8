/*
 * Registers the KF protocol driver with the dependency-injection system. Build adds the
 * initialiser passed to the constructor, then hands a nested channel builder to a generic
 * components builder that is set up with a one-at-a-time transactions queue and a master/slave
 * polling data link controller. The nested builder registers a null data stream and singleton KF
 * connection, file transfer and system operation channels.
 */
namespace RtuAdmin.App.Framework.ProtocolDrivers.Kf
{
    using DataChannels;
    using DataChannels.ProtocolDrivers;
    using DataChannels.TransactionChannels.DataLink;
    using DataChannels.TransactionChannels.FileTransfers;
    using DataChannels.TransactionChannels.SystemOperations;
    using NDependencyInjection.interfaces;
    using global::Zalnemex.Protocols.Kf.Kingfisher;

    /// <summary>
    /// Builds the KF driver. It registers the same components as KfProtocolDriverComponentsBuilder
    /// and also decorates the system operations.
    /// </summary>
    public class KfProtocolDriverBuilder : ISubsystemBuilder
    {
        private readonly KfInitialiser _kfInitialiser;

        public KfProtocolDriverBuilder(KfInitialiser kfInitialiser)
        {
            _kfInitialiser = kfInitialiser;
        }

        public void Build(ISystemDefinition system)
        {
            // The instance given to the constructor is registered, so the KF channels resolving
            // KfInitialiser get this object rather than a new one.
            system.HasInstance(_kfInitialiser).Provides<KfInitialiser>();
            // The type arguments choose the transaction queue and the data link controller for the
            // driver.
            var builder = new ProtocolDriverComponentsBuilder<OneAtATimeTransactionsQueue, MasterSlavePollingDataLinkController>(new KfProtocolTransactionChannelsBuilder());
            builder.Build(system);
        }

        private class KfProtocolTransactionChannelsBuilder : ISubsystemBuilder
        {
            public void Build(ISystemDefinition system)
            {
                system.HasSingleton<NullDataStream>().Provides<IDataStream>();
                // Registered as singletons, so these channels are created once per system rather
                // than on every request.
                system.HasSingleton<KfConnectionTransactions>().Provides<IConnectionTransactions>();
                system.HasSingleton<KfFileTransferTransactions>().Provides<IFileTransferTransactions>();
                system.HasSingleton<KfSystemOperationTransactions>().Provides<ISystemOperationTransactions>();

                // The decoration wraps the system operations registered on the line above in a
                // further KfSystemOperationTransactions.
                system.Decorate<ISystemOperationTransactions>().With<KfSystemOperationTransactions>();
            }
        }
    }
}
