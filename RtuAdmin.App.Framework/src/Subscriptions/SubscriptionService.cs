/*
 * Connects listeners to watched entities. GetSubscription creates or returns the single
 * Subscription for a subscriber object. Each subscription then registers entities through
 * StartListening, building a type-to-entity-to-subscriptions index. OnChanged looks up the entity
 * under the given type and calls OnChanged on every subscription listed, which forwards to its
 * listener. Holds and resumes go to all stored subscriptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zalnemex.Utilities.Logging;
using RtuAdmin.App.Utilities;

namespace RtuAdmin.App.Framework.Subscriptions
{
    public class SubscriptionService : ISubscriptionService
    {
        private readonly ILogger _logger;
        /// <summary>
        /// Dispatch index: static type, then entity, then the subscriptions watching it. A
        /// subscription appears once per StartListening call.
        /// </summary>
        private readonly Dictionary<Type, Dictionary<object, List<ISubscription>>> _listeners = new Dictionary<Type, Dictionary<object, List<ISubscription>>>();
        /// <summary>
        /// Maps a subscriber object to its subscription, so repeated GetSubscription calls for the
        /// same subscriber return one instance.
        /// </summary>
        private readonly Dictionary<object, ISubscription> _subscriptions = new Dictionary<object, ISubscription>();
        private object _syncRoot = new object();

        public SubscriptionService(ILogger logger)
        {
            _logger = logger;
        }

        public ISubscription GetSubscription<T>(object subscriber) where T : IChangeListener<object>
        {
            if (subscriber == null)
            {
                // A null subscriber gets a fresh NullSubscription that is not stored.
                return new NullSubscription();
            }
            if (_subscriptions.ContainsKey(subscriber))
            {
                return _subscriptions[subscriber];
            }

            // Throws InvalidCastException if the subscriber does not implement
            // IChangeListener<object>.
            var subscription = new Subscription<T>(this, (IChangeListener<object>)subscriber, _logger);
            _subscriptions.Add(subscriber, subscription);
            return subscription;
        }

        public void HoldNotifactions()
        {
            // Iterates over a copy of the values rather than the live dictionary.
            foreach (var subscription in _subscriptions.Values.ToArray())
            {
                subscription.HoldNotifications();
            }
        }

        public void ResumeNotifactions()
        {
            foreach (var subscription in _subscriptions.Values.ToArray())
            {
                subscription.ResumeNotifications();
            }
        }

        public void Remove(ISubscription subscription)
        {
            // Drops every subscriber key mapped to this subscription; its entries in the listener
            // index stay in place.
            var subscribers = _subscriptions.Where(x => x.Value == subscription).Select(x => x.Key).ToArray();
            foreach (var subscriber in subscribers)
            {
                _subscriptions.Remove(subscriber);
            }
        }

        public void OnChanged<T>(object entity)
        {
            var type = typeof (T);
            if (_listeners.ContainsKey(type))
            {
                Dictionary<object, List<ISubscription>> dictionary = _listeners[type];
                if (dictionary.ContainsKey(entity))
                {
                    // Copied first, so subscriptions added or removed during dispatch do not
                    // disturb the loop. A subscription listed twice is called twice.
                    ISubscription[] subscriptions = dictionary[entity].ToArray();
                    foreach (ISubscription subscription in subscriptions)
                    {
                        subscription.OnChanged(entity);
                    }
                }
            }
        }

        public void StopListening(ISubscription subscription, object entity, Type entityType)
        {
            if (_listeners.ContainsKey(entityType))
            {
                var entities = _listeners[entityType];
                if (entities.ContainsKey(entity))
                {
                    // Removes one occurrence only; emptied lists and type entries stay in the
                    // index.
                    entities[entity].Remove(subscription);
                }
            }
        }

        public void StopListening<T>(ISubscription subscription, T entity)
        {
            StopListening(subscription, entity, typeof (T));
        }

        public void StartListening<T>(ISubscription subscription, T entity)
        {
            var type = typeof(T);
            if (!_listeners.ContainsKey(type))
            {
                _listeners.Add(type, new Dictionary<object, List<ISubscription>>());
            }
            var entities = _listeners[type];

            if (!entities.ContainsKey(entity))
            {
                entities.Add(entity, new List<ISubscription>());
            }

            entities[entity].Add(subscription);
        }
    }
}
