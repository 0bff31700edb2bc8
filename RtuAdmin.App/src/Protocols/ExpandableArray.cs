using System;

namespace RtuAdmin.App.Protocols
{
    /// <summary>
    /// An array that can be filled, replaced and grown or shrunk in place, keeping the items that
    /// stay in range.
    /// </summary>
    public class ExpandableArray<T>
    {
        private T[] _items = new T[0];

        public T[] Items
        {
            get { return _items; }
        }

        public int Num
        {
            get { return _items.Length; }
        }

        public T[] GetArray()
        {
            return (T[]) _items.Clone();
        }

        public void SetArray(T[] items)
        {
            _items = items == null ? new T[0] : (T[]) items.Clone();
        }

        public void InitArray(int num, T value)
        {
            _items = new T[num];
            for (int i = 0; i < num; i++)
            {
                _items[i] = value;
            }
        }

        /// <summary>
        /// New places at the end get the fill value.
        /// </summary>
        public void Resize(int num, T fill)
        {
            int old = _items.Length;
            Array.Resize(ref _items, num);
            for (int i = old; i < num; i++)
            {
                _items[i] = fill;
            }
        }
    }
}
