/*
 * Generic data channel state controller: each Goto method builds a new state object and switches
 * to it through the inherited ChangeStateTo. It has the same shape as the protocol driver
 * controller but uses the plain ClosingState and the OpenConnectedState and OpenDisconnectedState
 * classes. The listener given to GotoStartedState is kept for every later state, and lower-channel
 * notifications go to the current state.
 */
using Zalnemex.Utilities.Logging;
using RtuAdmin.App.Framework.DataChannels.TransactionChannels.FileTransfers;
using RtuAdmin.App.Framework.StateControl;

namespace RtuAdmin.App.Framework.DataChannels.States
{
    public class DataChannelStateController : StateController<IDataChannelState, ChangePropagationDirection>,
        IDataChannelStateController<IDataChannelState>, IStateListener<ChannelState>
    {
        private readonly IDataChannel _lowerDataChannel;
        private readonly ILogger _logger;
        private readonly ITransactionsChannel[] _transactionsChannels;
        /// <summary>
        /// Null until GotoStartedState runs; every state built afterwards reports to this listener.
        /// </summary>
        private IStateListener<ChannelState> _stateListener;

        public DataChannelStateController(IDataChannel lowerDataChannel, ILogger logger, ITransactionsChannel[] transactionsChannels)
            : base(logger)
        {
            _lowerDataChannel = lowerDataChannel;
            _transactionsChannels = transactionsChannels;
            _logger = logger.GetChild("DataChannelStateController");
        }

        public void GotoClosingState(IDataChannelState fromState, ChangePropagationDirection direction)
        {
            // The closing state receives the transaction channels, which it closes when it is
            // left.
            var nextState = new ClosingState(this, _lowerDataChannel, _stateListener, _logger, _transactionsChannels);
            ChangeStateTo(fromState, nextState, direction);
        }

        public void GotoOpenConnectedState(IDataChannelState fromState, ChangePropagationDirection direction)
        {
            var nextState = new OpenConnectedState(this, _stateListener, _logger);
            ChangeStateTo(fromState, nextState, direction);
        }

        public void GotoOpenDisconnectedState(IDataChannelState fromState, ChangePropagationDirection direction)
        {
            var nextState = new OpenDisconnectedState(this, _stateListener, _logger);
            ChangeStateTo(fromState, nextState, direction);
        }

        public void GotoOpeningState(IDataChannelState fromState, ChangePropagationDirection direction)
        {
            var nextState = new OpeningState(this, _lowerDataChannel, _transactionsChannels, _stateListener, _logger);
            ChangeStateTo(fromState, nextState, direction);
        }

        public void GotoStartedState(IDataChannelState fromState, IStateListener<ChannelState> listener, ChangePropagationDirection direction)
        {
            // Overwrites the previous listener; states built earlier keep the listener they were
            // given.
            _stateListener = listener;
            var nextState = new StartedState(this, _lowerDataChannel, _stateListener, _logger);
            ChangeStateTo(fromState, nextState, direction);
        }

        public void GotoStoppedState(IDataChannelState fromState, ChangePropagationDirection direction)
        {
            var nextState = new StoppedState(this, _lowerDataChannel, _stateListener, _logger);
            ChangeStateTo(fromState, nextState, direction);
        }

        void IStateListener<ChannelState>.OnStateChange(ChannelState value)
        {
            // Every lower-channel notification is handled by whichever state is current when it
            // arrives.
            CurrentState.OnStateChange(value);
        }
    }
}
