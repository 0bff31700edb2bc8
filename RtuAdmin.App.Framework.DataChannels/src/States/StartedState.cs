/*
 * Models a channel that has been started but not opened. Entering passes the base OnEnter the
 * Started state, nothing to do for transactions channels, and a deferred start of the lower
 * channel. Open and Stop move downward to the opening or stopped state. Below, Started is relayed
 * upward, while Stopped moves the controller up to the stopped state.
 */
namespace RtuAdmin.App.Framework.DataChannels.States
{
    using System;
    using System.Collections.Generic;
    using global::Zalnemex.Utilities.Logging;


    public class StartedState : StateBase
    {
        private readonly IDataChannel _lowerDataChannel;

        public StartedState(IDataChannelStateController<IDataChannelState> stateController,
                            IDataChannel lowerDataChannel,
                            IStateListener<ChannelState> stateListener,
                            ILogger logger)
            : base(stateController, stateListener, "Started", logger)
        {
            _lowerDataChannel = lowerDataChannel;
        }

        public override void Enter(ChangePropagationDirection parameter)
        {
            // The state controller itself is the argument to the lower channel's Start.
            OnEnter(parameter, ChannelState.Started, DoNothing, () => _lowerDataChannel.Start(StateController));
        }

        public override void Open()
        {
            StateController.GotoOpeningState(this, ChangePropagationDirection.Down);
        }

        public override void Stop()
        {
            StateController.GotoStoppedState(this, ChangePropagationDirection.Down);
        }

        protected override Dictionary<ChannelState, Action> GetValidOnStateChangedNotificationTransitionsMap(ChannelState value)
        {
            return new Dictionary<ChannelState, Action>
                {
                    {ChannelState.Started, () => NotifyUpperLayer(ChannelState.Started)},
                    {ChannelState.Stopped, () => StateController.GotoStoppedState(this, ChangePropagationDirection.Up)}
                };
        }
    }
}
