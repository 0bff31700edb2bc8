/*
 * Subsystem builder that adds the shared protocol-driver parts on top of a protocol-specific
 * builder. The inner builder registers the transaction interfaces first. This class then wraps
 * each one with a listener decorator and registers the two generic controllers as subscribers to
 * transaction outcomes.
 */
using NDependencyInjection.interfaces;
using RtuAdmin.App.Framework.DataChannels.TransactionChannels.DataLink;
using RtuAdmin.App.Framework.DataChannels.TransactionChannels.FileTransfers;
using RtuAdmin.App.Framework.DataChannels.TransactionChannels.SystemOperations;

namespace RtuAdmin.App.Framework.DataChannels.ProtocolDrivers
{
    public class ProtocolDriverComponentsBuilder<TTransactionController, TDataLinkController> : ISubsystemBuilder
        where TTransactionController : ITransactionsController
        where TDataLinkController : IDataLinkController, Transactions.ITransactionOutcomeListener
    {
        private readonly ISubsystemBuilder _protocolSpecificComponentsBuilder;

        public ProtocolDriverComponentsBuilder(ISubsystemBuilder protocolSpecificComponentsBuilder)
        {
            _protocolSpecificComponentsBuilder = protocolSpecificComponentsBuilder;
        }

        public void Build(ISystemDefinition system)
        {
            // Must run first, because the decorations below apply to the registrations it makes.
            _protocolSpecificComponentsBuilder.Build(system);

            system.Decorate<IConnectionTransactions>().With<ConnectionTransactionsListener>();
            system.Decorate<ISystemOperationTransactions>().With<SystemOperationTransactionsListener>();
            system.Decorate<IFileTransferTransactions>().With<FileTransferTransactionsListener>();

            // Both controllers subscribe to the outcome broadcast, so each sees every completion:
            // the data link controller for link state, the queue to advance.
            system.HasSingleton<TDataLinkController>().ListensTo<Transactions.ITransactionOutcomeListener>().Provides<IDataLinkController>();
            system.HasSingleton<TTransactionController>().ListensTo<Transactions.ITransactionOutcomeListener>().Provides<ITransactionsController>();
        }
    }
}
