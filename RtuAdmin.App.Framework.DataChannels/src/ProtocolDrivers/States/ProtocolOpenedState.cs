/*
 * Opened state of a protocol driver, with a nested state machine that tracks whether the lower
 * channel is connected. A private constructor plus two factory methods choose the first substate,
 * which is entered through the substate controller when this state is entered. OpenConnected and
 * OpenDisconnected notifications from the lower channel are routed to the current substate, which
 * either switches substate or throws if the notification repeats its current condition. The
 * connected substate runs the data link controller between its Enter and Leave and turns each
 * ConnectionState it receives into a ChannelState for the upper listener.
 */
using System;
using System.Collections.Generic;
using Zalnemex.Utilities.Logging;
using RtuAdmin.App.Framework.DataChannels.Exceptions;
using RtuAdmin.App.Framework.DataChannels.States;
using RtuAdmin.App.Framework.StateControl;

namespace RtuAdmin.App.Framework.DataChannels.ProtocolDrivers.States
{
    public class ProtocolOpenedState : StateBase
    {
        private readonly ProtocolOpenedSubstatesController _subStateController;
        /// <summary>
        /// Set by the factory method right after construction; Enter relies on it being set.
        /// </summary>
        private IProtocolOpenedSubstate _initialState;

        private ProtocolOpenedState(IDataChannelStateController<IDataChannelState> stateController,
            IStateListener<ChannelState> stateListener, ILogger logger, IDataLinkController dataLinkController)
            : base(stateController, stateListener, "Opened", logger)
        {
            Instance = this;
            _subStateController = new ProtocolOpenedSubstatesController(stateListener, dataLinkController, Logger);
        }

        public override void Close()
        {
            StateController.GotoClosingState(this, ChangePropagationDirection.Down);
        }

        public override void Enter(ChangePropagationDirection parameter)
        {
            // Passing null as the source starts the substate machine with no previous substate.
            _subStateController.ChangeStateTo(null, _initialState, parameter);
        }

        public static ProtocolOpenedState OpenedWithLowerChannelConnected(
            IDataChannelStateController<IDataChannelState> stateController, IStateListener<ChannelState> stateListener,
            ILogger logger, IDataLinkController dataLinkController)
        {
            var instance = new ProtocolOpenedState(stateController, stateListener, logger, dataLinkController);
            instance._initialState = new LowerLayerChannelConnectedState(instance._subStateController, stateListener, dataLinkController, instance.Logger);
            return instance;
        }

        public static ProtocolOpenedState OpenedWithLowerChannelDisconnected(
            IDataChannelStateController<IDataChannelState> stateController, IStateListener<ChannelState> stateListener,
            ILogger logger, IDataLinkController dataLinkController)
        {
            var instance = new ProtocolOpenedState(stateController, stateListener, logger, dataLinkController);
            instance._initialState = new LowerLayerChannelDisconnectedState(instance._subStateController, stateListener, instance.Logger);
            return instance;
        }

        public override void Stop()
        {
            // The substate controller is closed before moving to Stopped; Close only moves this
            // state to Closing.
            _subStateController.Close();
            StateController.GotoStoppedState(this, ChangePropagationDirection.Down);
        }

        protected override Dictionary<ChannelState, Action> GetValidOnStateChangedNotificationTransitionsMap(ChannelState value)
        {
            var transitions = new Dictionary<ChannelState, Action>();
            // Only these two lower-channel states are handled while Opened. Each is passed to the
            // current substate, which decides whether it means a change.
            transitions.Add(ChannelState.OpenConnected, () => { _subStateController.CurrentState.OnLowerChannelConnected(); });
            transitions.Add(ChannelState.OpenDisconnected, () => { _subStateController.CurrentState.OnLowerChannelDisconnected(); });
            return transitions;
        }

        /// <summary>
        /// Extends the common state contract with the two lower-channel events the Opened state
        /// passes down.
        /// </summary>
        private interface IProtocolOpenedSubstate : IState<ChangePropagationDirection>
        {
            void OnLowerChannelConnected();
            void OnLowerChannelDisconnected();
        }

        private class LowerLayerChannelConnectedState : IProtocolOpenedSubstate,
            IStateListener<ConnectionState>
        {
            private readonly IDataLinkController _dataLinkController;
            private readonly ILogger _logger;
            private readonly ProtocolOpenedSubstatesController _stateController;
            private readonly IStateListener<ChannelState> _stateListener;

            public LowerLayerChannelConnectedState(ProtocolOpenedSubstatesController stateController,
                IStateListener<ChannelState> stateListener, IDataLinkController dataLinkController, ILogger logger)
            {
                _stateController = stateController;
                _stateListener = stateListener;
                _dataLinkController = dataLinkController;
                _logger = logger;
                Instance = this;
            }

            public void Enter(ChangePropagationDirection parameter)
            {
                // Registers this substate as the data link controller's ConnectionState listener;
                // Leave stops the controller, so it runs only while this substate is current.
                _dataLinkController.Start(this);
            }

            public object Instance { get; set; }

            public void Leave()
            {
                _dataLinkController.Stop();
            }

            public void OnLowerChannelConnected()
            {
                // A second connected report while already connected is treated as an invalid
                // transition.
                throw new RtuAdminDataChannelInvalidStateTransitionException(_logger,
                    "Lower channel has reported that it is connected when the channel is already connected.");
            }

            public void OnLowerChannelDisconnected()
            {
                _stateController.GotoLowerChannelDisconnectedState(this, ChangePropagationDirection.Up);
            }

            void IStateListener<ConnectionState>.OnStateChange(ConnectionState value)
            {
                // Only OpenConnected maps to OpenConnected; every other ConnectionState value is
                // reported upward as OpenDisconnected.
                _stateListener.OnStateChange(value == ConnectionState.OpenConnected
                    ? ChannelState.OpenConnected
                    : ChannelState.OpenDisconnected);
            }
        }

        private class LowerLayerChannelDisconnectedState : IProtocolOpenedSubstate
        {
            private readonly ILogger _logger;
            private readonly ProtocolOpenedSubstatesController _stateController;
            private readonly IStateListener<ChannelState> _stateListener;

            public LowerLayerChannelDisconnectedState(ProtocolOpenedSubstatesController stateController,
                IStateListener<ChannelState> stateListener, ILogger logger)
            {
                _stateController = stateController;
                _logger = logger;
                _stateListener = stateListener;
                Instance = this;
            }

            public void Enter(ChangePropagationDirection parameter)
            {
                // Entering reports the disconnected condition upward straight away; this substate
                // does not start the data link controller, so Leave has nothing to undo.
                _stateListener.OnStateChange(ChannelState.OpenDisconnected);
            }

            public object Instance { get; set; }

            public void Leave()
            {
            }

            public void OnLowerChannelConnected()
            {
                _stateController.GotoLowerChannelConnectedState(this, ChangePropagationDirection.Up);
            }

            public void OnLowerChannelDisconnected()
            {
                // A second disconnected report while already disconnected is treated as an invalid
                // transition.
                throw new RtuAdminDataChannelInvalidStateTransitionException(_logger,
                    "Lower channel has reported that it is connected when the channel is already disconnected.");
            }
        }

        /// <summary>
        /// Builds a new substate object for each transition, giving it the upper listener and data
        /// link controller captured at construction.
        /// </summary>
        private class ProtocolOpenedSubstatesController : StateController<IProtocolOpenedSubstate, ChangePropagationDirection>
        {
            private readonly IDataLinkController _dataLinkController;
            private readonly IStateListener<ChannelState> _stateListener;

            public ProtocolOpenedSubstatesController(IStateListener<ChannelState> stateListener,
                IDataLinkController dataLinkController, ILogger logger)
                : base(logger.GetChild("ProtocolOpenedSubstatesController"))
            {
                _stateListener = stateListener;
                _dataLinkController = dataLinkController;
            }

            public void GotoLowerChannelConnectedState(IProtocolOpenedSubstate fromState, ChangePropagationDirection direction)
            {
                var nextState = new LowerLayerChannelConnectedState(this, _stateListener, _dataLinkController, Logger);
                ChangeStateTo(fromState, nextState, direction);
            }

            public void GotoLowerChannelDisconnectedState(IProtocolOpenedSubstate fromState, ChangePropagationDirection direction)
            {
                var nextState = new LowerLayerChannelDisconnectedState(this, _stateListener, Logger);
                ChangeStateTo(fromState, nextState, direction);
            }
        }
    }
}
