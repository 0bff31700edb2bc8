/*
 * Starting state of a data channel: it reports to a NullStateListener and does nothing on entry,
 * and Start is its only way out, moving to Started with the caller's listener. Its transition map
 * is empty, so no lower-channel notification has a transition here.
 */
using Zalnemex.Utilities.Logging;
using RtuAdmin.App.Framework.StateControl;

namespace RtuAdmin.App.Framework.DataChannels.States
{
    public class InitialState : StateBase
    {
        public InitialState(IDataChannelStateController<IDataChannelState> stateController, ILogger logger)
            : base(stateController, new NullStateListener<ChannelState>(), "Initial", logger)
        {
        }

        public override void Enter(ChangePropagationDirection parameter)
        {
        }

        public override void Start(IStateListener<ChannelState> stateListener)
        {
            StateController.GotoStartedState(this, stateListener, ChangePropagationDirection.Down);
        }

        protected override System.Collections.Generic.Dictionary<ChannelState, System.Action> GetValidOnStateChangedNotificationTransitionsMap(ChannelState value)
        {
            return new System.Collections.Generic.Dictionary<ChannelState, System.Action>();
        }
    }
}
