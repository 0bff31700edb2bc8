namespace RtuAdmin.App.Utilities
{
    /// <summary>
    /// Receives each new state value.
    /// </summary>
    public interface IChangeListener<in T>
    {
        void OnChange(T state);
    }

    /// <summary>
    /// Receives each new state value together with its sender.
    /// </summary>
    public interface IChangeListener<in T1, in T2>
    {
        void OnChange(T1 sender, T2 state);
    }
}
