/*
 * An ISubscriptionService that tracks nothing. GetSubscription hands out a NullSubscription, and
 * every registration, removal, hold, resume and change call is ignored.
 */
using System;
using RtuAdmin.App.Utilities;

namespace RtuAdmin.App.Framework.Subscriptions
{
    public class NullSubscriptionService : ISubscriptionService
    {
        public ISubscription GetSubscription<T>(object subscriber) where T : IChangeListener<object>
        {
            // Creates a new instance on each call rather than caching one per subscriber; all
            // instances behave identically.
            return new NullSubscription();
        }

        public void Remove(ISubscription subscription)
        {
        }

        public void OnChanged<T>(object entity)
        {
        }

        public void StartListening<T>(ISubscription subscription, T entity)
        {
        }

        public void StopListening<T>(ISubscription subscription, T entity)
        {
        }

        public void StopListening(ISubscription subscription, object entity, Type entityType)
        {
        }

        public void HoldNotifactions()
        {
        }

        public void ResumeNotifactions()
        {
        }
    }
}
