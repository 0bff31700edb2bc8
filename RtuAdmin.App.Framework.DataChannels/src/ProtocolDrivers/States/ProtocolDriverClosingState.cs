/*
 * State of a protocol driver's data channel while it is closing, done in two stages. Entering it
 * asks the data link controller to close, passing this state as the completion listener. When that
 * completes, the lower data channel is closed. A later "Started" notification from the lower layer
 * moves the controller to the started state, propagating up, and a "Closing" notification is
 * forwarded to the upper layer. Leaving the state closes every transaction channel.
 */
using System;
using System.Collections.Generic;
using Zalnemex.Utilities.Logging;
using RtuAdmin.App.Framework.DataChannels.States;
using RtuAdmin.App.Framework.DataChannels.TransactionChannels.FileTransfers;

namespace RtuAdmin.App.Framework.DataChannels.ProtocolDrivers.States
{
    public class ProtocolDriverClosingState : StateBase, ICompletedListener
    {
        private readonly IDataChannel _lowerDataChannel;
        private readonly IDataLinkController _dataLinkController;
        private readonly ITransactionsChannel[] _transactionsChannels;

        public ProtocolDriverClosingState(IDataChannelStateController<IDataChannelState> stateController, IDataChannel lowerDataChannel, IStateListener<ChannelState> stateListener,
            IDataLinkController dataLinkController, ILogger logger, ITransactionsChannel[] transactionsChannels)
            : base(stateController, stateListener, "Closing", logger)
        {
            _lowerDataChannel = lowerDataChannel;
            _dataLinkController = dataLinkController;
            _transactionsChannels = transactionsChannels;
            Instance = this;
        }

        public override void Close()
        {
            // A Close request while already closing sends the controller back to the started
            // state, propagating down.
            StateController.GotoStartedState(this, StateListener, ChangePropagationDirection.Down);
        }

        public override void Enter(ChangePropagationDirection parameter)
        {
            // The Closing notification goes upward only when entered with Up; the data link close
            // runs only if this is still the current state, and nothing is sent to the lower
            // layer.
            OnEnter(parameter, ChannelState.Closing, () => { _dataLinkController.Close(this); }, DoNothing);
        }

        public override void Leave()
        {
            // Locks this state's own SyncRoot while closing each transaction channel; this happens
            // before the base clears StateListener.
            lock (SyncRoot)
            {
                foreach (var transactionsChannel in _transactionsChannels)
                {
                    transactionsChannel.Close();
                }
            }
            base.Leave();
        }

        public override void Stop()
        {
            StateController.GotoStoppedState(this, ChangePropagationDirection.Down);
        }

        /// <summary>
        /// The map ignores value; any notification other than Closing or Started makes
        /// OnStateChange throw.
        /// </summary>
        protected override Dictionary<ChannelState, Action> GetValidOnStateChangedNotificationTransitionsMap(ChannelState value)
        {
            var map = new Dictionary<ChannelState, Action>();
            map.Add(ChannelState.Closing, () => NotifyUpperLayer(ChannelState.Closing));
            map.Add(ChannelState.Started, () => StateController.GotoStartedState(this, StateListener, ChangePropagationDirection.Up));
            return map;
        }

        void ICompletedListener.OnCompleted()
        {
            // Second stage of closing: the lower channel is closed only after the data link close
            // has completed.
            _lowerDataChannel.Close();
        }
    }
}
