/*
 * Drives the opening phase of a data channel. On entry it passes the base OnEnter the Opening
 * state, a step that opens the attached transactions channels, and a deferred call that opens the
 * lower data channel. Notifications from below then pick the next state: connected, disconnected,
 * closing or back to started, all propagated upward. Close and Stop move downward instead.
 */
namespace RtuAdmin.App.Framework.DataChannels.States
{
    using System;
    using System.Collections.Generic;
    using global::Zalnemex.Utilities.Logging;
    using RtuAdmin.App.Framework.DataChannels.TransactionChannels.FileTransfers;


    public class OpeningState : StateBase
    {
        private readonly IDataChannel _lowerDataChannel;
        /// <summary>
        /// These are switched to their open behaviour while opening. An empty array means only the
        /// lower channel is opened.
        /// </summary>
        private readonly ITransactionsChannel[] _transactionsChannels;


        public OpeningState(IDataChannelStateController<IDataChannelState> stateController,
                            IDataChannel lowerDataChannel,
                            ITransactionsChannel[] transactionsChannels,
                            IStateListener<ChannelState> stateListener,
                            ILogger logger)
            : base(stateController, stateListener, "Opening", logger)
        {
            _lowerDataChannel = lowerDataChannel;
            _transactionsChannels = transactionsChannels;
        }

        public override void Close()
        {
            StateController.GotoClosingState(this, ChangePropagationDirection.Down);
        }

        public override void Enter(ChangePropagationDirection parameter)
        {
            // OnEnter gets the direction, the state to report and two actions. Which of the
            // actions run, and in what order, is decided in the base class. The lower Open is
            // wrapped in a lambda, so it runs only when invoked there.
            OnEnter(parameter, ChannelState.Opening, OpenTransactionChannels, () => _lowerDataChannel.Open());
        }

        public override void Stop()
        {
            StateController.GotoStoppedState(this, ChangePropagationDirection.Down);
        }

        protected override Dictionary<ChannelState, Action> GetValidOnStateChangedNotificationTransitionsMap(ChannelState value)
        {
            return new Dictionary<ChannelState, Action>
                {
                    {ChannelState.Opening, () => NotifyUpperLayer(ChannelState.Opening)},
                    {ChannelState.OpenConnected, () => StateController.GotoOpenConnectedState(this, ChangePropagationDirection.Up)},
                    {ChannelState.OpenDisconnected, () => StateController.GotoOpenDisconnectedState(this, ChangePropagationDirection.Up)},
                    {ChannelState.Closing, () => StateController.GotoClosingState(this, ChangePropagationDirection.Up)},
                    {ChannelState.Started, () => StateController.GotoStartedState(this, StateListener, ChangePropagationDirection.Up)}
                };
        }


        private void OpenTransactionChannels()
        {
            // The channels are opened in array order. If one Open throws, the remaining channels
            // are not opened.
            foreach (var transactionsChannel in _transactionsChannels)
            {
                transactionsChannel.Open();
            }
        }
    }
}
