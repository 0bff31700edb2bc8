/*
 * Open-and-connected state: entering it reports OpenConnected to the upper listener. Close and
 * Stop move to Closing and Stopped, propagating downward. From the lower channel only
 * OpenDisconnected is handled, moving to the disconnected state upward.
 */
using Zalnemex.Utilities.Logging;
using RtuAdmin.App.Framework.StateControl;

namespace RtuAdmin.App.Framework.DataChannels.States
{
    public class OpenConnectedState : StateBase, IState<ChangePropagationDirection>
    {
        public OpenConnectedState(IDataChannelStateController<IDataChannelState> stateController,
            IStateListener<ChannelState> stateListener, ILogger logger) : base(stateController, stateListener, "Connected", logger)
        {
            Instance = this;
        }

        public override void Close()
        {
            StateController.GotoClosingState(this, ChangePropagationDirection.Down);
        }

        public override void Enter(ChangePropagationDirection parameter)
        {
            StateListener.OnStateChange(ChannelState.OpenConnected);
        }

        /// <summary>
        /// This explicit implementation is what callers reach through the IState interface, and it
        /// does nothing.
        /// </summary>
        void IState<ChangePropagationDirection>.Leave()
        {
        }

        public override void Stop()
        {
            StateController.GotoStoppedState(this, ChangePropagationDirection.Down);
        }

        protected override System.Collections.Generic.Dictionary<ChannelState, System.Action> GetValidOnStateChangedNotificationTransitionsMap(ChannelState value)
        {
            var transitions = new System.Collections.Generic.Dictionary<ChannelState, System.Action>();
            transitions.Add(ChannelState.OpenDisconnected, () => { StateController.GotoOpenDisconnectedState(this, ChangePropagationDirection.Up); });
            return transitions;
        }
    }
}
