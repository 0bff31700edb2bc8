namespace RtuAdmin.App.Framework.StateControl
{
    /// <summary>
    /// When the view enters the state it calls the Enter method of the state.
    /// When the view leaves the state it calls the Leave method of the state.
    /// </summary>
    public interface IState<T>
    {
        /// <summary>
        /// The object the state acts on.
        /// </summary>
        object Instance { get; set; }
        void Enter(T parameter);
        void Leave();
    }
}
