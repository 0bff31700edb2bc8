// Stand-in for the NDependencyInjection library (not served by any package registry): written
// from the calls the program makes.
namespace NDependencyInjection.interfaces
{
    /// <summary>
    /// The listeners of a broadcast interface. Listener hands each call on to all of them.
    /// </summary>
    public interface IBroadcaster<T>
    {
        T Listener { get; }
        void AddListeners(params T[] listeners);
        void RemoveListeners(params T[] listeners);
    }
}
