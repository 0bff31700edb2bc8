/*
 * Registers the TCP driver's components in a dependency-injection system definition. Build passes
 * a nested builder to the generic ProtocolDriverComponentsBuilder, typed with a one-at-a-time
 * transactions queue and a master-slave polling data-link controller. The nested builder registers
 * the given parameters instance, the TCP connection transactions and the TCP data stream as
 * singletons. It fills the file-transfer and system-operation roles with Null implementations.
 */
using NDependencyInjection;
using NDependencyInjection.interfaces;
using RtuAdmin.App.Framework.DataChannels;
using RtuAdmin.App.Framework.DataChannels.ProtocolDrivers;
using RtuAdmin.App.Framework.DataChannels.TransactionChannels.DataLink;
using RtuAdmin.App.Framework.DataChannels.TransactionChannels.FileTransfers;
using RtuAdmin.App.Framework.DataChannels.TransactionChannels.SystemOperations;
using RtuAdmin.App.Framework.ProtocolDrivers.Framework;

namespace RtuAdmin.Framework.Protocol.Tcp
{
    public class TcpProtocolDriverBuilder : ISubsystemBuilder
    {
        private readonly TcpConnectionParameters _parameters;

        public TcpProtocolDriverBuilder(TcpConnectionParameters parameters)
        {
            _parameters = parameters;
        }

        public void Build(ISystemDefinition system)
        {
            new ProtocolDriverComponentsBuilder<OneAtATimeTransactionsQueue, MasterSlavePollingDataLinkController>(
                new TcpProtocolTransactionChannelsBuilder(_parameters)).Build(system);
        }

        /// <summary>
        /// Holds only the TCP-specific registrations; the queue and data-link types come from the
        /// outer Build.
        /// </summary>
        private class TcpProtocolTransactionChannelsBuilder : ISubsystemBuilder
        {
            private readonly TcpConnectionParameters _parameters;

            public TcpProtocolTransactionChannelsBuilder(TcpConnectionParameters parameters)
            {
                _parameters = parameters;
            }

            public void Build(ISystemDefinition system)
            {
                // Makes the exact parameters object passed in available wherever
                // TcpConnectionParameters is asked for.
                system
                    .HasInstance(_parameters)
                    .Provides<TcpConnectionParameters>();

                system
                    .HasSingleton<TcpConnectionTransactions>().Provides<IConnectionTransactions>();
                // File transfers and system operations are registered with Null implementations,
                // so both interfaces can still be resolved.
                system
                    .HasSingleton<NullFileTransferTransactions>().Provides<IFileTransferTransactions>();
                system
                    .HasSingleton<NullSystemOperationTransactions>().Provides<ISystemOperationTransactions>();
                // Registered as a singleton, so every resolution of IDataStream in this system
                // gets the same stream.
                system
                    .HasSingleton<TcpClientDataStream>().Provides<IDataStream>();
            }
        }
    }
}
