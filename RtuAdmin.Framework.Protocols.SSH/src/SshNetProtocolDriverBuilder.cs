/*
 * Registers the SSH protocol's components in a dependency container. The outer builder registers
 * the formatter and initialiser instances, then hands an inner builder to the generic protocol
 * driver components builder, which adds the SSH transaction channels. The given system operations
 * type T is registered and then decorated, so consumers receive the SSH decorator with T
 * underneath.
 */
namespace RtuAdmin.Framework.Protocols.SSH
{
    using App.Framework.DataChannels;
    using App.Framework.DataChannels.ProtocolDrivers;
    using App.Framework.DataChannels.TransactionChannels.DataLink;
    using App.Framework.DataChannels.TransactionChannels.FileTransfers;
    using App.Framework.DataChannels.TransactionChannels.SystemOperations;
    using App.Framework.ModelLayer;
    using NDependencyInjection.interfaces;
    using global::Zalnemex.Protocols.Kf.Kingfisher;

    public class SshNetProtocolDriverBuilder<T> : ISubsystemBuilder where T : ISystemOperationTransactions
    {
        private class SshProtocolTransactionChannelsBuilder : ISubsystemBuilder
        {
            private readonly SshNetSessionManager _sshNetSessionManager;

            public SshProtocolTransactionChannelsBuilder(SshNetSessionManager sshNetSessionManager)
            {
                _sshNetSessionManager = sshNetSessionManager;
            }

            public void Build(ISystemDefinition system)
            {
                // One existing session manager instance answers for both the concrete type and its
                // interface, so every component resolves the same session.
                system.HasInstance(_sshNetSessionManager)
                      .Provides<SshNetSessionManager>()
                      .Provides<ISshNetSessionManager>();
                // No raw data stream is used; a null stream is registered as the data stream.
                system.HasSingleton<NullDataStream>().Provides<IDataStream>();
                system.HasSingleton<SshNetConnectionTransactions>().Provides<IConnectionTransactions>();
                system.HasSingleton<SshNetFileTransferTransactions>().Provides<IFileTransferTransactions>();
                system.HasSingleton<T>().Provides<ISystemOperationTransactions>();
                // The decorator receives the T singleton as its inner system operations, and
                // device information requests go through that inner object.
                system.Decorate<ISystemOperationTransactions>().With<SshNetSystemOperationTransactions>();
            }
        }

        private readonly KeyworkReplacementFormatter _keywordFormatter;
        private readonly KfInitialiser _kfInitialiser;
        private readonly SshNetSessionManager _sshNetSessionManager;

        public SshNetProtocolDriverBuilder(KfInitialiser kfInitialiser, KeyworkReplacementFormatter keywordFormatter, SshNetSessionManager sshNetSessionManager)
        {
            _kfInitialiser = kfInitialiser;
            _keywordFormatter = keywordFormatter;
            _sshNetSessionManager = sshNetSessionManager;
        }

        public void Build(ISystemDefinition system)
        {
            system.HasInstance(_keywordFormatter).Provides<KeyworkReplacementFormatter>();
            system.HasInstance(_kfInitialiser).Provides<KfInitialiser>();

            // The queue and data-link controller types are fixed here as type arguments; only the
            // transaction channels come from the inner builder.
            var driverFactory = new ProtocolDriverComponentsBuilder<OneAtATimeTransactionsQueue, MasterSlavePollingDataLinkController>(new SshProtocolTransactionChannelsBuilder(_sshNetSessionManager));
            driverFactory.Build(system);
        }
    }
}
