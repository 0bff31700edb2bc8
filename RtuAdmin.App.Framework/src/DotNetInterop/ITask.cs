namespace RtuAdmin.App.Framework.DotNetInterop
{
    /// <summary>
    /// A task handed to a continuation.
    /// </summary>
    public interface ITask
    {
    }

    /// <summary>
    /// A task with a result handed to a continuation.
    /// </summary>
    public interface ITask<out T> : ITask
    {
    }
}
