/*
 * Passes a state change to the registered listeners in registration order. Duplicates are kept, so
 * a listener added twice is called twice, and Remove drops one occurrence; Close forgets every
 * listener.
 */
using System.Collections.Generic;
using RtuAdmin.App.Utilities;

namespace RtuAdmin.App.Framework
{
    public class ChangeBroadcaster<T> : IChangedBroadcaster<T>
    {
        private readonly List<IChangeListener<T>> _listeners = new List<IChangeListener<T>>();

        public void OnChange(T state)
        {
            // Iterating over a copy lets a listener add or remove listeners during notification
            // without the list's enumerator throwing; such changes take effect from the next call.
            var listeners = _listeners.ToArray();
            foreach (var listener in listeners)
            {
                listener.OnChange(state);
            }
        }

        public void AddListener(IChangeListener<T> listener)
        {
            _listeners.Add(listener);
        }

        public void RemoveListener(IChangeListener<T> listener)
        {
            _listeners.Remove(listener);
        }

        public void Close()
        {
            _listeners.Clear();
        }
    }
}
