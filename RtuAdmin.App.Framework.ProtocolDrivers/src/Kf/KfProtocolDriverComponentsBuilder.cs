/*
 * Registers the KF protocol driver's parts in the dependency-injection system definition. The
 * given KfInitialiser is registered as an instance, so every class here that takes one in its
 * constructor can receive that same object. The generic component builder is set up with
 * OneAtATimeTransactionsQueue and MasterSlavePollingDataLinkController. The nested builder maps
 * NullDataStream and the KF connection, file transfer and system operation classes to their
 * interfaces as singletons.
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

    public class KfProtocolDriverComponentsBuilder : ISubsystemBuilder
    {
        private readonly KfInitialiser _kfInitialiser;

        public KfProtocolDriverComponentsBuilder(KfInitialiser kfInitialiser)
        {
            _kfInitialiser = kfInitialiser;
        }

        public void Build(ISystemDefinition system)
        {
            system.HasInstance(_kfInitialiser).Provides<KfInitialiser>();
            var builder = new ProtocolDriverComponentsBuilder<OneAtATimeTransactionsQueue, MasterSlavePollingDataLinkController>(new KfProtocolTransactionChannelsBuilder());
            builder.Build(system);
        }

        private class KfProtocolTransactionChannelsBuilder : ISubsystemBuilder
        {
            public void Build(ISystemDefinition system)
            {
                system.HasSingleton<NullDataStream>().Provides<IDataStream>();
                system.HasSingleton<KfConnectionTransactions>().Provides<IConnectionTransactions>();
                system.HasSingleton<KfFileTransferTransactions>().Provides<IFileTransferTransactions>();
                system.HasSingleton<KfSystemOperationTransactions>().Provides<ISystemOperationTransactions>();
            }
        }
    }
}
