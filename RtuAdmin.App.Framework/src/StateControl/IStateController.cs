/*
 * Synchronisable controller that holds the current state and moves between states with a TParam
 * argument; states must be classes implementing IState of TParam.
 */
namespace RtuAdmin.App.Framework.StateControl
{
    public interface IStateController<TState, TParam> : ISynchronisable where TState : class, IState<TParam>
    {
        TState CurrentState { get; }

        void ChangeStateTo(TState currentState, TState newState, TParam parameter);
        bool IsCurrentState(TState state);
    }
}
