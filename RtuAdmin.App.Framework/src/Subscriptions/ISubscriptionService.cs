/*
 * Hands out subscriptions to subscribers, typed on a change listener, and routes change notices,
 * starting and stopping listening, and notification holding through them.
 */
using System;
using RtuAdmin.App.Utilities;

namespace RtuAdmin.App.Framework.Subscriptions
{
    public interface ISubscriptionService
    {
        ISubscription GetSubscription<T>(Object subscriber) where T : IChangeListener<Object>;
        void Remove(ISubscription subscription);

        void OnChanged<T>(object entity);
        void StartListening<T>(ISubscription subscription, T entity);
        void StopListening<T>(ISubscription subscription, T entity);
        /// <summary>
        /// This non-generic overload takes the entity type as a runtime Type argument instead of a
        /// type parameter.
        /// </summary>
        void StopListening(ISubscription subscription, object entity, Type entityType);

        void HoldNotifactions();
        void ResumeNotifactions();
    }
}
