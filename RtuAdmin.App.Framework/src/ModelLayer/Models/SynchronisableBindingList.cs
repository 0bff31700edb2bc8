using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using RtuAdmin.App.Utilities;

namespace RtuAdmin.App.Framework.ModelLayer.Models
{
    /// <summary>
    /// A binding list whose contents are replaced in place by Synchronise, so views bound to it stay
    /// attached. The listener hears of every change of membership, once per Synchronise.
    /// </summary>
    public class SynchronisableBindingList<T> : BindingList<T>
    {
        private readonly IChangeListener<SynchronisableBindingList<T>> _listener;
        private bool _synchronising;

        public SynchronisableBindingList()
            : this(new List<T>(), null)
        {
        }

        public SynchronisableBindingList(IList<T> items)
            : this(items, null)
        {
        }

        public SynchronisableBindingList(IChangeListener<SynchronisableBindingList<T>> listener)
            : this(new List<T>(), listener)
        {
        }

        public SynchronisableBindingList(IList<T> items, IChangeListener<SynchronisableBindingList<T>> listener)
            : base(items)
        {
            _listener = listener;
        }

        /// <summary>
        /// Makes the list hold the given items, in their order. Returns whether the contents changed.
        /// </summary>
        public bool Synchronise(IEnumerable<T> items)
        {
            return Replace(items.ToList());
        }

        /// <summary>
        /// As Synchronise, but the item to keep stays in the list even when items does not hold it.
        /// </summary>
        public bool Synchronise(IEnumerable<T> items, T keep)
        {
            var list = items.ToList();
            if (keep != null && !list.Contains(keep))
            {
                list.Add(keep);
            }
            return Replace(list);
        }

        private bool Replace(IList<T> items)
        {
            if (Items.SequenceEqual(items))
            {
                return false;
            }

            bool raise = RaiseListChangedEvents;
            _synchronising = true;
            try
            {
                RaiseListChangedEvents = false;
                ClearItems();
                foreach (var item in items)
                {
                    Add(item);
                }
                RaiseListChangedEvents = raise;
                ResetBindings();
            }
            finally
            {
                RaiseListChangedEvents = raise;
                _synchronising = false;
            }

            NotifyListener();
            return true;
        }

        protected override void OnListChanged(ListChangedEventArgs e)
        {
            base.OnListChanged(e);

            if (!_synchronising && e.ListChangedType != ListChangedType.ItemChanged &&
                e.ListChangedType != ListChangedType.PropertyDescriptorAdded &&
                e.ListChangedType != ListChangedType.PropertyDescriptorChanged &&
                e.ListChangedType != ListChangedType.PropertyDescriptorDeleted)
            {
                NotifyListener();
            }
        }

        private void NotifyListener()
        {
            if (_listener != null)
            {
                _listener.OnChange(this);
            }
        }
    }
}
