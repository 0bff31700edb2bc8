/*
 * A change listener that can also add and remove other listeners of the same T.
 */
using RtuAdmin.App.Utilities;

namespace RtuAdmin.App.Framework
{
    public interface IChangedBroadcaster<T> : IChangeListener<T>
    {
        void AddListener(IChangeListener<T> listener);
        void RemoveListener(IChangeListener<T> listener);
        void Close();
    }
}
