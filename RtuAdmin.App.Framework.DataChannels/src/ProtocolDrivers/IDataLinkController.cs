/*
 * Controls a data link: Start takes a listener for ConnectionState changes, Stop halts it, Close
 * reports completion to a listener, and it receives transaction outcomes.
 */
using NDependencyInjection.interfaces;
using RtuAdmin.App.Framework.DataChannels.States;
using RtuAdmin.App.Framework.Transactions;

namespace RtuAdmin.App.Framework.DataChannels.ProtocolDrivers
{
    // state machine + single transaction
    public interface IDataLinkController : ISynchronisable, ITransactionOutcomeListener
    {
        void Start(IStateListener<ConnectionState> stateListener);
        void Stop();
        void Close(ICompletedListener listener);
    }
}
