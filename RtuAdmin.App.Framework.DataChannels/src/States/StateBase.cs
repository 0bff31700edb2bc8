/*
 * Base for data channel states. Open, Close, Start and Stop throw an invalid transition exception
 * naming the state unless a subclass overrides them. OnStateChange handles notifications from the
 * lower layer by looking up an action in a map supplied by the subclass. It throws for values not
 * in the map and runs the chosen action outside the lock. OnEnter fixes the order of steps on
 * entry. Each state instance has its own lock object and a logger named after its class and hash
 * code.
 */
using System;
using System.Collections.Generic;
using Zalnemex.Utilities.Logging;
using RtuAdmin.App.Framework.DataChannels.Exceptions;
using RtuAdmin.App.Framework.StateControl;
using RtuAdmin.App.Utilities.Logging;

namespace RtuAdmin.App.Framework.DataChannels.States
{
    public abstract class StateBase : IDataChannelState
    {
        protected readonly ILogger Logger;
        protected readonly IDataChannelStateController<IDataChannelState> StateController;

        protected StateBase(IDataChannelStateController<IDataChannelState> stateController, IStateListener<ChannelState> stateListener, string name, ILogger logger)
        {
            StateController = stateController;
            StateListener = stateListener;
            // Instance defaults to the state itself but has a public setter.
            Instance = this;
            Name = name;
            // Hash code in the child name keeps log lines from separate instances of one state
            // class apart.
            Logger = logger.GetChild(ChildLogNamer.GetSimpleClassNameAndHashCodeFor(this));
            // Private to this state instance and not shared with the controller.
            SyncRoot = new object();
        }

        protected string Name { get; private set; }
        protected IStateListener<ChannelState> StateListener { get; private set; }

        public virtual void Close()
        {
            throw new RtuAdminDataChannelInvalidStateTransitionException(Logger, "Cannot close a channel from the {0} state.", Name);
        }

        public abstract void Enter(ChangePropagationDirection parameter);
        public object Instance { get; set; }

        public virtual void Leave()
        {
            // After leaving, NotifyUpperLayer and Up entries reach a null listener instead of the
            // previous one.
            StateListener = new NullStateListener<ChannelState>();
        }

        public void OnStateChange(ChannelState value)
        {
            Logger.Debug("Notified of lower channel has changed state to {0}.", value);
            // Chosen under the lock but run after it is released, so the action (for example a
            // state change) executes without this lock held.
            Action action = null;
            lock (SyncRoot)
            {
                var map = GetValidOnStateChangedNotificationTransitionsMap(value);
                if (map.ContainsKey(value))
                {
                    action = map[value];
                }
                else
                {
                    // Here {0} is the notified state and {1} the concrete class name; Name is not
                    // used.
                    throw new RtuAdminDataChannelInvalidStateTransitionException(Logger, "While in {1} state received invalid state change notification that lower layer channels change state to {0}.", value, GetType().Name);
                }
            }
            // Only a null action stored in the map would be skipped here.
            if (action != null)
            {
                action();
            }
        }

        public virtual void Open()
        {
            throw new RtuAdminDataChannelInvalidStateTransitionException(Logger, "Cannot open a channel from the {0} state.", Name);
        }

        public virtual void Start(IStateListener<ChannelState> stateListener)
        {
            throw new RtuAdminDataChannelInvalidStateTransitionException(Logger, "Cannot start a channel from the {0} state.", Name);
        }

        public virtual void Stop()
        {
            throw new RtuAdminDataChannelInvalidStateTransitionException(Logger, "Cannot stop a channel from the {0} state.", Name);
        }

        public object SyncRoot { get; private set; }

        /// <summary>
        /// Used as a layerAction or lowerLayerCommand when a state has nothing to do for that step.
        /// </summary>
        protected void DoNothing()
        {
        }

        protected void NotifyUpperLayer(ChannelState state)
        {
            StateListener.OnStateChange(state);
        }

        /// <summary>
        /// Example: ProtocolDriverClosingState entered with Down sends no notification, closes the
        /// data link if still current, then runs DoNothing.
        /// </summary>
        protected void OnEnter(ChangePropagationDirection parameter, ChannelState stateId, Action layerAction, Action lowerLayerCommand)
        {
            lock (SyncRoot)
            {
                if (parameter == ChangePropagationDirection.Up)
                {
                    // An Up entry notifies the upper layer first, before any layer action.
                    StateListener.OnStateChange(stateId);
                }
                // Checked again before each step, so once the controller has moved to another
                // state the remaining steps are skipped.
                if (StateController.IsCurrentState(this))
                {
                    layerAction();
                }
                if (parameter == ChangePropagationDirection.Down && StateController.IsCurrentState(this))
                {
                    lowerLayerCommand();
                }
            }
        }

        protected abstract Dictionary<ChannelState, Action> GetValidOnStateChangedNotificationTransitionsMap(ChannelState value);
    }
}
