/*
 * Represents a channel that is open while the link beneath it is disconnected. Close and Stop ask
 * the state controller for the closing or stopped state, propagating down. An OpenConnected
 * notification from below moves the controller up to the connected state.
 */
namespace RtuAdmin.App.Framework.DataChannels.States
{
    using System;
    using System.Collections.Generic;
    using global::Zalnemex.Utilities.Logging;


    public class OpenDisconnectedState : StateBase
    {
        public OpenDisconnectedState(IDataChannelStateController<IDataChannelState> stateController,
                                     IStateListener<ChannelState> listener,
                                     ILogger logger)
            : base(stateController, listener, "Disconnected", logger)
        {
            // Instance is set to the object being built, so a later construction repoints it to
            // the newer object.
            Instance = this;
        }

        public override void Close()
        {
            StateController.GotoClosingState(this, ChangePropagationDirection.Down);
        }

        public override void Enter(ChangePropagationDirection parameter)
        {
            // Entering only reports OpenDisconnected to the listener. It makes no call on a lower
            // data channel, which sets it apart from the opening, started and stopped states.
            StateListener.OnStateChange(ChannelState.OpenDisconnected);
        }

        public override void Stop()
        {
            StateController.GotoStoppedState(this, ChangePropagationDirection.Down);
        }

        protected override Dictionary<ChannelState, Action> GetValidOnStateChangedNotificationTransitionsMap(ChannelState value)
        {
            return new Dictionary<ChannelState, Action>
                {
                    {
                        ChannelState.OpenConnected,
                        () => StateController.GotoOpenConnectedState(this, ChangePropagationDirection.Up)
                    }
                };
        }
    }
}
