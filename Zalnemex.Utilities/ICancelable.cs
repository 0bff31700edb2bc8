namespace Zalnemex.Utilities
{
    /// <summary>
    /// Asked by a long job whether the user has cancelled it.
    /// </summary>
    public interface ICancelable
    {
        bool Canceled();
    }
}
