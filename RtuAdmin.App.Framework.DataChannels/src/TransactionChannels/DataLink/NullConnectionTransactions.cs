/*
 * Placeholder connection transactions: Connect, Disconnect and TestConnection each throw
 * NotSupportedException, and only SyncRoot is usable.
 */
using System;
using RtuAdmin.App.Framework.Transactions;

namespace RtuAdmin.App.Framework.DataChannels.TransactionChannels.DataLink
{
    public class NullConnectionTransactions : IConnectionTransactions
    {
        public NullConnectionTransactions()
        {
            SyncRoot = new object();
        }

        public void Connect(ITransactionListener<VoidType> listener)
        {
            throw new NotSupportedException();
        }

        public void Disconnect(ITransactionListener<VoidType> listener)
        {
            throw new NotSupportedException();
        }

        public object SyncRoot { get; private set; }

        public void TestConnection(ITransactionListener<VoidType> listener)
        {
            throw new NotSupportedException();
        }
    }
}
