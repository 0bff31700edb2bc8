/*
 * Tracks one current state object and moves between states under a lock, calling Leave on the
 * outgoing state and Enter on the incoming one. Each transition is checked by reference against
 * the caller's idea of the current state, and a mismatch is logged and thrown. Close leaves the
 * current state and clears it. A null new state in ChangeStateTo does the same, but without
 * Close's already-closed check.
 */
using Zalnemex.Utilities.Logging;
using RtuAdmin.App.Framework.StateControl.Exceptions;
using RtuAdmin.App.Utilities.Logging;

namespace RtuAdmin.App.Framework.StateControl
{
    public class StateController<TState, TParameter> : IStateController<TState, TParameter>
        where TState : class, IState<TParameter>
    {
        public StateController(ILogger logger)
        {
            var name = ChildLogNamer.GetSimpleClassNameAndHashCodeFor(this);
            Logger = logger.GetChild(name);
            SyncRoot = new object();
        }

        protected ILogger Logger { get; private set; }

        public void ChangeStateTo(TState currentState, TState newState, TParameter parameter)
        {
            var newStateName = newState != null ? newState.GetType().Name : "null";

            lock (SyncRoot)
            {
                var currentStateName = currentState != null ? currentState.GetType().Name : "null";
                Logger.Debug("Transitioning from {0} state to {1} state.", currentStateName, newStateName);
                // Callers pass the state they believe is current, and it must be the
                // same object as CurrentState.
                var expectedState = currentState;
                if (!ReferenceEquals(expectedState, CurrentState))
                {
                    throw new RtuAdminInvalidStateTransitionException(Logger, $"Attempt to change state from old state {expectedState}.");
                }

                var exitingState = CurrentState;
                // CurrentState is cleared while the old state runs Leave, so IsCurrentState
                // reports false for that state during Leave.
                CurrentState = null;
                exitingState?.Leave();
                CurrentState = newState;
            }
            // Enter runs after the lock is released, with CurrentState already set to the new
            // state, so other threads are not held on SyncRoot while Enter runs.
            if (newState != null)
            {
                Logger.Debug("Entering state {0}.", newStateName);
                newState.Enter(parameter);
            }
        }

        public TState CurrentState { get; private set; }

        public bool IsCurrentState(TState state)
        {
            return ReferenceEquals(state, CurrentState);
        }

        public object SyncRoot { get; private set; }

        public void Close()
        {
            lock (SyncRoot)
            {
                // Closing twice throws, and a controller that has never entered a state also
                // counts as closed.
                if (CurrentState == null)
                {
                    throw new RtuAdminInvalidStateTransitionException(Logger, "Closing when already closed.");
                }

                var state = CurrentState;

                state.Leave();
                CurrentState = null;
            }
        }
    }
}
