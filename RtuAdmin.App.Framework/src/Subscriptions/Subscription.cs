/*
 * Records one listener's watched entities, grouped by type, and mirrors each start or stop on the
 * subscription service, which keeps the reverse index used for dispatch. When the service
 * dispatches a change for a watched entity, OnChanged forwards it to the listener. NotifyChanged
 * asks the service to raise a change with the listener itself as the entity under type T. Holds
 * defer that until every hold is resumed.
 */
using System;
using System.Collections.Generic;
using Zalnemex.Utilities.Logging;
using RtuAdmin.App.Utilities;

namespace RtuAdmin.App.Framework.Subscriptions
{
    public class Subscription<T> : ISubscription
    {
        private readonly ILogger _logger;
        private readonly IChangeListener<object> _subscriber;
        private readonly ISubscriptionService _subscriptionService;
        /// <summary>
        /// Maps an entity type to the entities watched under it; only the inner keys are used.
        /// </summary>
        private readonly Dictionary<Type, Dictionary<object, bool>> _subscriptions = new Dictionary<Type, Dictionary<object, bool>>();
        
        /// <summary>
        /// Depth of nested HoldNotifications calls. NotifyChanged sends immediately only at zero.
        /// </summary>
        private int _holdCount;
        private bool _pendingNotifyChanged;

        public Subscription(ISubscriptionService subscriptionService, IChangeListener<object> subscriber, ILogger logger)
        {
            _subscriptionService = subscriptionService;
            _subscriber = subscriber;
            _logger = logger;
        }

        public void Close()
        {
            _subscriptionService.Remove(this);
        }

        public void Clear()
        {
            lock (_subscriptions)
            {
                foreach (var entityType in _subscriptions.Keys)
                {
                    var entities = _subscriptions[entityType].Keys;
                    foreach (var entity in entities)
                    {
                        // Unregisters each entity from the service under the type it was recorded
                        // with, before the local map is emptied.
                        _subscriptionService.StopListening(this, entity, entityType);
                    }
                }
                _subscriptions.Clear();
            }
        }

        public void StartListeningTo<T1>(T1 entity) where T1 : class
        {
            if (entity == null)
            {
                return;
            }

            lock (_subscriptions)
            {
                var type = typeof (T1);
                if (!_subscriptions.ContainsKey(type))
                {
                    _subscriptions.Add(type, new Dictionary<object, bool>());
                }
                Dictionary<object, bool> entities = _subscriptions[type];
                if (!entities.ContainsKey(entity))
                {
                    entities.Add(entity, false);
                }
            }

            // The service is called on every request, including a repeat, and appends this
            // subscription to its list again for an entity already recorded.
            _subscriptionService.StartListening(this, entity);
        }

        public void StopListeningTo<T1>(T1 entity) where T1 : class
        {
            if (entity == null)
            {
                return;
            }

            Type type = entity.GetType();
            lock (_subscriptions)
            {
                if (_subscriptions.ContainsKey(type))
                {
                    Dictionary<object, bool> entities = _subscriptions[type];
                    if (entities.ContainsKey(entity))
                    {
                        entities.Remove(entity);
                    }
                }
            }
            _subscriptionService.StopListening(this, entity);
        }

        public void NotifyChanged()
        {
            if (_holdCount == 0)
            {
                _subscriptionService.OnChanged<T>(_subscriber);
                return;
            }
            // Only a single flag is kept, so several calls made under a hold collapse into one
            // notification on resume.
            _pendingNotifyChanged = true;
        }

        public void OnChanged<TEntity>(TEntity entity)
        {
            _subscriber.OnChange(entity);
        }

        public void HoldNotifications()
        {
            _holdCount++;
        }

        /// <summary>
        /// Example: two holds, a NotifyChanged, then one resume leave the count at 1 with nothing
        /// sent. The second resume reaches 0, clears the flag and sends once.
        /// </summary>
        public void ResumeNotifications()
        {
            _holdCount--;
            if (_holdCount == 0 && _pendingNotifyChanged)
            {
                _pendingNotifyChanged = false;
                NotifyChanged();
            }
        }

        public bool HasNotificationPending
        {
            // True whenever any hold is active, whether or not a notification was actually
            // deferred.
            get { return _holdCount > 0; }
        }
    }
}
