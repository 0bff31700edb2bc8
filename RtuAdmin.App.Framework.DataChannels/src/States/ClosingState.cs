/*
 * Closing state of a data channel: on entry it asks the lower channel to close and then waits for
 * the lower channel to report Started before moving to Started itself. While it is waiting, a
 * Closing report from below is passed to the upper listener. Leaving this state closes every
 * transaction channel, so operations after closing go to their closed behaviour.
 */
using Zalnemex.Utilities.Logging;
using RtuAdmin.App.Framework.DataChannels.TransactionChannels.FileTransfers;

namespace RtuAdmin.App.Framework.DataChannels.States
{
    public class ClosingState : StateBase, ICompletedListener
    {
        private readonly IDataChannel _lowerDataChannel;
        private readonly ITransactionsChannel[] _transactionsChannels;

        public ClosingState(IDataChannelStateController<IDataChannelState> stateController, IDataChannel lowerDataChannel,
            IStateListener<ChannelState> stateListener, ILogger logger, ITransactionsChannel[] transactionsChannels) : base(stateController, stateListener, "Closing", logger)
        {
            _lowerDataChannel = lowerDataChannel;
            _transactionsChannels = transactionsChannels;
            Instance = this;
        }

        public override void Close()
        {
            // A second Close while already closing moves straight to Started without waiting for
            // the lower channel.
            StateController.GotoStartedState(this, StateListener, ChangePropagationDirection.Down);
        }

        public override void Enter(ChangePropagationDirection parameter)
        {
            // Hands the base class the Closing state, a no-op action and an action that closes the
            // lower channel.
            OnEnter(parameter, ChannelState.Closing, DoNothing, () => { _lowerDataChannel.Close(); });
        }

        public override void Leave()
        {
            // Held while closing the transaction channels so these switches do not interleave with
            // other work locked on the same object.
            lock (SyncRoot)
            {
                foreach (var transactionsChannel in _transactionsChannels)
                {
                    transactionsChannel.Close();
                }
            }
            // Runs after the transaction channels are closed.
            base.Leave();
        }

        public override void Stop()
        {
            StateController.GotoStoppedState(this, ChangePropagationDirection.Down);
        }

        protected override System.Collections.Generic.Dictionary<ChannelState, System.Action> GetValidOnStateChangedNotificationTransitionsMap(ChannelState value)
        {
            var transitions = new System.Collections.Generic.Dictionary<ChannelState, System.Action>();
            transitions.Add(ChannelState.Closing, () => { NotifyUpperLayer(ChannelState.Closing); });
            // The lower channel reaching Started means closing has finished, so this layer follows
            // it to Started, propagating upward.
            transitions.Add(ChannelState.Started, () => { StateController.GotoStartedState(this, StateListener, ChangePropagationDirection.Up); });
            return transitions;
        }

        void ICompletedListener.OnCompleted()
        {
            // Closes the lower channel again when the completion callback fires.
            _lowerDataChannel.Close();
        }
    }
}
