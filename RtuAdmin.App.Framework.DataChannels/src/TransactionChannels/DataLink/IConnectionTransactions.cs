/*
 * Connection-level transactions that connect, disconnect and test the link, each reporting a
 * value-less result to its listener.
 */
using NDependencyInjection.interfaces;
using RtuAdmin.App.Framework.Transactions;

namespace RtuAdmin.App.Framework.DataChannels.TransactionChannels.DataLink
{
    public interface IConnectionTransactions : ISynchronisable
    {
        void Connect(ITransactionListener<VoidType> listener);

        void Disconnect(ITransactionListener<VoidType> listener);

        void TestConnection(ITransactionListener<VoidType> listener);
    }
}
