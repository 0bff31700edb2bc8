/*
 * Models a stopped channel. Entering passes the base OnEnter the Stopped state and a deferred Stop
 * on the lower channel. Start moves downward to the started state with the caller's listener, and
 * a repeated Stop only logs.
 */
namespace RtuAdmin.App.Framework.DataChannels.States
{
    using System;
    using System.Collections.Generic;
    using global::Zalnemex.Utilities.Logging;


    public class StoppedState : StateBase
    {
        private readonly IDataChannel _lowerDataChannel;

        public StoppedState(IDataChannelStateController<IDataChannelState> stateController,
                            IDataChannel lowerDataChannel,
                            IStateListener<ChannelState> stateListener,
                            ILogger logger)
            : base(stateController, stateListener, "Stopped", logger)
        {
            _lowerDataChannel = lowerDataChannel;
        }

        public override void Enter(ChangePropagationDirection parameter)
        {
            OnEnter(parameter, ChannelState.Stopped, DoNothing, () => _lowerDataChannel.Stop());
        }

        public override void Start(IStateListener<ChannelState> stateListener)
        {
            // The listener passed to this call, not the one from construction, goes on to the
            // started state.
            StateController.GotoStartedState(this, stateListener, ChangePropagationDirection.Down);
        }

        public override void Stop()
        {
            // A second Stop is tolerated: it writes a debug line and changes no state.
            Logger.Debug("Stop called when already in stopped state.");
        }

        protected override Dictionary<ChannelState, Action> GetValidOnStateChangedNotificationTransitionsMap(ChannelState value)
        {
            // Only Stopped from below is mapped, and it is relayed upward without a transition.
            return new Dictionary<ChannelState, Action> {{ChannelState.Stopped, () => NotifyUpperLayer(ChannelState.Stopped)}};
        }
    }
}
