/*
 * State controller for a protocol driver channel: each Goto method builds a new state object for
 * the target state and switches to it through the inherited ChangeStateTo. The listener passed to
 * GotoStartedState is kept and handed to every state built afterwards, so that call must come
 * before the others. Notifications from the lower channel arrive through the explicit
 * IStateListener implementation and are passed to whichever state is current. Closing uses the
 * protocol-specific ProtocolDriverClosingState, and both Opened variants are ProtocolOpenedState
 * instances that differ only in their initial substate.
 */
using Zalnemex.Utilities.Logging;
using RtuAdmin.App.Framework.DataChannels.States;
using RtuAdmin.App.Framework.DataChannels.TransactionChannels.FileTransfers;
using RtuAdmin.App.Framework.StateControl;

namespace RtuAdmin.App.Framework.DataChannels.ProtocolDrivers.States
{
    public class ProtocolDriverChannelStateController : StateController<IDataChannelState, ChangePropagationDirection>,
        IDataChannelStateController<IDataChannelState>, IStateListener<ChannelState>
    {
        private readonly IDataChannel _lowerDataChannel;
        private readonly IDataLinkController _dataLinkController;
        private readonly ILogger _logger;
        private readonly ITransactionsChannel[] _transactionsChannels;
        /// <summary>
        /// Set only in GotoStartedState; it stays null until then, and every state built later
        /// receives this value.
        /// </summary>
        private IStateListener<ChannelState> _stateListener;

        public ProtocolDriverChannelStateController(IDataLinkController dataLinkController, ITransactionsChannel[] transactionsChannels,
            IDataChannel lowerDataChannel, ILogger logger)
            : base(logger)
        {
            _dataLinkController = dataLinkController;
            _transactionsChannels = transactionsChannels;
            _logger = logger.GetChild("ProtocolDriverChannelStateController");
            _lowerDataChannel = lowerDataChannel;
        }

        public void GotoClosingState(IDataChannelState fromState, ChangePropagationDirection direction)
        {
            // The closing state also gets the data link controller and the transaction channels.
            var nextState = new ProtocolDriverClosingState(this, _lowerDataChannel, _stateListener, _dataLinkController, _logger, _transactionsChannels);
            ChangeStateTo(fromState, nextState, direction);
        }

        public void GotoOpenConnectedState(IDataChannelState fromState, ChangePropagationDirection direction)
        {
            // The factory builds an Opened state whose first substate starts the data link
            // controller when it is entered.
            var nextState = ProtocolOpenedState.OpenedWithLowerChannelConnected(this, _stateListener, _logger, _dataLinkController);
            ChangeStateTo(fromState, nextState, direction);
        }

        public void GotoOpenDisconnectedState(IDataChannelState fromState, ChangePropagationDirection direction)
        {
            // The factory builds an Opened state whose first substate immediately reports
            // OpenDisconnected upward.
            var nextState = ProtocolOpenedState.OpenedWithLowerChannelDisconnected(this, _stateListener, _logger, _dataLinkController);
            ChangeStateTo(fromState, nextState, direction);
        }

        public void GotoOpeningState(IDataChannelState fromState, ChangePropagationDirection direction)
        {
            var nextState = new OpeningState(this, _lowerDataChannel, _transactionsChannels, _stateListener, _logger);
            ChangeStateTo(fromState, nextState, direction);
        }

        public void GotoStartedState(IDataChannelState fromState, IStateListener<ChannelState> stateListener, ChangePropagationDirection direction)
        {
            // Replaces the stored listener, so every state built after this call reports to the
            // new one.
            _stateListener = stateListener;
            var nextState = new StartedState(this, _lowerDataChannel, _stateListener, _logger);
            ChangeStateTo(fromState, nextState, direction);
        }

        public void GotoStoppedState(IDataChannelState fromState, ChangePropagationDirection direction)
        {
            var nextState = new StoppedState(this, _lowerDataChannel, _stateListener, _logger);
            ChangeStateTo(fromState, nextState, direction);
        }

        /// <summary>
        /// Lower channel notifications are forwarded to whatever state is current; every
        /// IDataChannelState is an IStateListener&lt;ChannelState&gt;.
        /// </summary>
        void IStateListener<ChannelState>.OnStateChange(ChannelState value)
        {
            CurrentState.OnStateChange(value);
        }
    }
}
