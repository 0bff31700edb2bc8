namespace RtuAdmin.App.Framework
{
    /// <summary>
    /// A change broadcaster whose broadcasts can be held around bulk changes.
    /// </summary>
    public interface IStateBroadcaster<T> : IChangedBroadcaster<T>, IStateBroadcaster
    {
    }
}
