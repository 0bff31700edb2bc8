/*
 * Defines a data channel that combines start, stop, open and close control with synchronisation,
 * and exposes its file-transfer and system-operation transaction groups.
 */
using NDependencyInjection.interfaces;
using RtuAdmin.App.Framework.DataChannels.States;
using RtuAdmin.App.Framework.DataChannels.TransactionChannels.FileTransfers;
using RtuAdmin.App.Framework.DataChannels.TransactionChannels.SystemOperations;

namespace RtuAdmin.App.Framework.DataChannels
{
    // facade + state machine
    public interface IDataChannel : IDataChannelStateControl, ISynchronisable
    {
        IFileTransferTransactions FileTransfer { get; }
        ISystemOperationTransactions SystemOperations { get; }
    }
}
