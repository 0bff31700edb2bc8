using System.Collections.Generic;

namespace RtuAdmin.App.Utilities.Capture
{
    /// <summary>
    /// Keeps the newest objects up to a capacity; the oldest is dropped when a new one would pass
    /// it. Objects are read by their index, oldest first.
    /// </summary>
    public class ObjectCache<T> where T : class
    {
        private readonly List<T> _objects = new List<T>();

        private readonly object _lock = new object();

        public ObjectCache(int capacity, string name)
        {
            Capacity = capacity;
            Name = name;
        }

        public int Capacity { get; private set; }

        public string Name { get; private set; }

        public ulong ObjectCount
        {
            get
            {
                lock (_lock)
                {
                    return (ulong) _objects.Count;
                }
            }
        }

        public void AddObject(T obj)
        {
            lock (_lock)
            {
                if (_objects.Count >= Capacity)
                {
                    _objects.RemoveAt(0);
                }

                _objects.Add(obj);
            }
        }

        /// <summary>
        /// Null when no object has the index.
        /// </summary>
        public T Get(ulong index)
        {
            lock (_lock)
            {
                return index < (ulong) _objects.Count ? _objects[(int) index] : null;
            }
        }

        public void Clear()
        {
            lock (_lock)
            {
                _objects.Clear();
            }
        }
    }
}
