using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading;
using RtuAdmin.App.Framework.Annotations;

namespace RtuAdmin.App.Framework.ModelLayer.Models
{
    /// <summary>
    /// Base class for models that raise PropertyChanged; subscribers are tracked without a lock.
    /// </summary>
    public abstract class ObservableModelBase : INotifyPropertyChanged
    {
        private PropertyChangedEventHandler _propertyChanged;
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                // Note the use of the InterlockedCompareExchange call.  If two
                // threads are both adding a listener at the same time, and we don't
                // use this call, it's possible we may end up losing one of the hook-ups.
                PropertyChangedEventHandler oldHandler;
                PropertyChangedEventHandler assumedOldHandle;

                // Delegates are immutable, so a new list is built and swapped in; the loop retries
                // whenever another thread changed the field between the read and the swap.
                do
                {
                    oldHandler = _propertyChanged;
                    PropertyChangedEventHandler newHandler = (PropertyChangedEventHandler)System.Delegate.Combine(oldHandler, value);
                    assumedOldHandle = Interlocked.CompareExchange(ref _propertyChanged, newHandler, oldHandler);
                }
                while (assumedOldHandle != oldHandler);
            }

            remove
            {
                // Note the use of the InterlockedCompareExchange call.  If two
                // threads are both removing a lstener at the same time, and we don't
                // use this call, it's possible we may end up recreating a listener that
                // was previously removed.
                PropertyChangedEventHandler oldHandler;
                PropertyChangedEventHandler assumedOldHandle;

                do
                {
                    oldHandler = _propertyChanged;
                    // Removing a handler that was never added leaves the list unchanged.
                    PropertyChangedEventHandler newHandler = (PropertyChangedEventHandler)System.Delegate.Remove(oldHandler, value);
                    assumedOldHandle = Interlocked.CompareExchange(ref _propertyChanged, newHandler, oldHandler);
                }
                while (assumedOldHandle != oldHandler);
            }
        }

        [NotifyPropertyChangedInvocator]
        protected void RaisePropertyChanged(string propertyName)
        {
            // The local copy keeps a concurrent removal of the last handler from setting the field
            // to null between the check and the call.
            var eventCopy = _propertyChanged;
            if (eventCopy != null)
            {
                eventCopy.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
