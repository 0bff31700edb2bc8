/*
 * Wraps a value and reports each real change to one listener, passing the wrapper itself so the
 * listener can read the new value. Setting through Value notifies, while SilentUpdate stores a
 * value without notifying.
 */
using System.Collections.Generic;
using RtuAdmin.App.Utilities;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.App.Framework
{
   public class NotifyingPropertyValue<T> : INotifyingPropertyValue<T>
   {
      private readonly IChangeListener<NotifyingPropertyValue<T>> _listener;
      private readonly ILogger _logger;
      private bool _notifying;
      private T _value;

      public NotifyingPropertyValue(T value, IChangeListener<NotifyingPropertyValue<T>> listener, string name, ILogger logger)
      {
         _value = value;
         _listener = listener;
         _logger = logger;
      }

      public T Value
      {
         get { return _value; }
         set
         {
            // Ignores equal values and any set made from inside the listener's OnChange call, so a
            // listener that writes back cannot recurse.
            if (!EqualityComparer<T>.Default.Equals(_value, value) && !_notifying)
            {
               _value = value;
               _notifying = true;
               _listener.OnChange(this);
               _notifying = false;
            }
         }
      }

      /// <summary>
      /// Stores without comparing or notifying, even while a notification is running.
      /// </summary>
      public void SilentUpdate(T value)
      {
         _value = value;
      }

      public static implicit operator T(NotifyingPropertyValue <T> rhs)
      {
         return rhs._value;
      }

      public override bool Equals(object obj)
      {
         // Two wrappers holding equal values are still unequal; only the same instance matches.
         return ReferenceEquals(this, obj);
      }

      public override int GetHashCode()
      {
         return EqualityComparer<T>.Default.GetHashCode(_value);
      }

      public override string ToString()
      {
         return _value.ToString();
      }
   }
}
