/*
 * Declares a state controller over a state type T with moves to the closing, open, opening,
 * started and stopped states. Each move names the state being left and whether the change
 * propagates down or up.
 */
using NDependencyInjection.interfaces;

namespace RtuAdmin.App.Framework.DataChannels.States
{
    public enum ChangePropagationDirection
    {
        Down,
        Up
    }

    public interface IDataChannelStateController<T> : ISynchronisable, IStateListener<ChannelState> // state machine
    {
        void GotoClosingState(T fromState, ChangePropagationDirection direction);
        void GotoOpenConnectedState(T fromState, ChangePropagationDirection direction);
        void GotoOpenDisconnectedState(T fromState, ChangePropagationDirection direction);
        void GotoOpeningState(T fromState, ChangePropagationDirection direction);
        /// <summary>
        /// Only the move to Started takes a listener for ChannelState changes.
        /// </summary>
        void GotoStartedState(T fromState, IStateListener<ChannelState> listener, ChangePropagationDirection direction);
        void GotoStoppedState(T fromState, ChangePropagationDirection direction);
        bool IsCurrentState(T state);
    }
}
