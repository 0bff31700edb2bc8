/*
 * Keeps entities in memory, one per EntityToken, and tells listeners through a broadcaster when
 * the collection changes. Entities are created through the factory and enter as placeholders. This
 * happens either explicitly or on demand, when a token, persistence id or another entity's
 * reference is not found yet. Notifications can be held by a counter and are merged into one
 * broadcast when the last hold is released. Derived repositories follow other repositories or
 * entity lists through the protected OnChange methods: they delete their own entity when the
 * source is deleted, and otherwise forward the change to the related entity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using RtuAdmin.App.Framework.DataLayer;
using RtuAdmin.App.Framework.LegacyInterop;
using Zalnemex.Utilities.Logging;
using RtuAdmin.App.Utilities;

namespace RtuAdmin.App.Framework.ModelLayer.Repositories
{
    public abstract class RepositoryBase<T> : IRepository<T>, IHoldableNotifier where T : class, IChangeListener<object>, IEntity
    {
        private readonly IChangedBroadcaster<IRepository<T>> _broadcaster;
        /// <summary>
        /// Keyed by token. Dictionary.Add throws ArgumentException on a duplicate key, so each
        /// token can be inserted only once.
        /// </summary>
        private readonly Dictionary<EntityToken, T> _entities = new Dictionary<EntityToken, T>();
        protected readonly ILogger Logger;
        private readonly object _syncRoot = new object();

        /// <summary>
        /// Set when a notification arrives during a hold, so that resuming sends one broadcast
        /// instead of losing it.
        /// </summary>
        private bool _pendingNotification;
        private int _suspendNotificationCount;
        /// <summary>
        /// The last entity returned by GetByPersistenceId, checked before a full scan.
        /// </summary>
        private T _lastEntity;

        protected RepositoryBase(IChangedBroadcaster<IRepository<T>> broadcaster,
            IEntityFactory<T> entityFactory, ILogger logger)
        {
            _broadcaster = broadcaster;
            Factory = entityFactory;
            Logger = logger;
        }

        public IDisposable GetUpdateScope()
        {
            return new HoldNotificationsScope(this);
        }

        public void HoldNotifications()
        {
            _suspendNotificationCount++;
        }

        public void ResumeNotifications()
        {
            // Must pair with HoldNotifications. For example, two holds, three deletes and then two
            // resumes give a single broadcast at the second resume. An extra resume drives the
            // count negative, and later notifications then go out immediately.
            _suspendNotificationCount--;
            if (_suspendNotificationCount == 0 && _pendingNotification)
            {
                _pendingNotification = false;
                NotifyCollectionChanged();
            }
        }

        public void NotifyCollectionChanged()
        {
            if (_suspendNotificationCount > 0)
            {
                _pendingNotification = true;
                return;
            }
            _broadcaster.OnChange(this);
        }

        /// <summary>
        /// Creates the entity under a known token and adds it as a placeholder without notifying.
        /// The state is set before Initialise, so Initialise sees a placeholder.
        /// </summary>
        private T InsertNew(EntityToken token)
        {
            var entity = Factory.Create(token);
            entity.EntityState = EntityState.Placeholder;
            _entities.Add(entity.Token, entity);

            entity.Initialise();
            return entity;
        }

        public IEntityFactory<T> Factory { get; private set; }

        public bool IsDirty
        {
            get
            {
                return Any(x => x.IsDirty);
            }
            // Only false is accepted. Every dirty entity is marked clean, and listeners are told
            // directly through the broadcaster, even while notifications are held.
            set
            {
                if (value)
                {
                    throw new InvalidOperationException("Cannot force a repository to be dirty.");
                }
                if (!value)
                {
                    foreach (var entity in SearchFor(x => x.IsDirty))
                    {
                        entity.IsDirty = false;
                    }
                    _broadcaster.OnChange(this);
                }
            }
        }

        public T GetByPersistenceId(int persistenceId)
        {
            // A derived repository can reject ids here, which makes the lookup return null.
            if (!IsValidPersistenceId(persistenceId))
            {
                return null;
            }

            T entity;
            try
            {
                // Reuses the cached entity when its id matches and it is not Deleted; otherwise it
                // scans all entities. SingleOrDefault throws when two entities share the id, which
                // is logged and rethrown.
                var currentRow = _lastEntity;
                entity = currentRow != null && (currentRow.PersistenceId == persistenceId) && (currentRow.EntityState != EntityState.Deleted)
                    ? currentRow
                    : SingleOrDefault(x => x.PersistenceId == persistenceId);
            }
            catch (Exception ex)
            {
                Logger.ErrorException(string.Format("Problem loading entity with ID {0}.", persistenceId), ex);
                throw;
            }
            if (entity == null)
            {
                // The object cast selects the public InsertNew, which goes through Insert and may
                // notify. For example, asking for id 42 when no entity has it yields a new
                // placeholder with PersistenceId 42, which is cached for the next call.
                entity = InsertNew((object)null);
                entity.PersistenceId = persistenceId;
            }
            _lastEntity = entity;
            return entity;
        }

        protected virtual bool IsValidPersistenceId(int persistenceId)
        {
            return true;
        }

        public bool Contains(EntityToken token)
        {
            return _entities.ContainsKey(token);
        }

        public T InsertNew(object param = null)
        {
            var entity = Factory.Create(param);
            return Insert(entity);
        }

        /// <summary>
        /// Adding a token that is already present throws before the entity's state is touched.
        /// After Initialise, the collection change is announced unless the entity has become Clean.
        /// </summary>
        public T Insert(T entity)
        {
            _entities.Add(entity.Token, entity);
            entity.EntityState = EntityState.Placeholder;

            entity.Initialise();
            if (entity.EntityState != EntityState.Clean)
            {
                NotifyCollectionChanged();
            }

            return entity;
        }

        public void Delete(T entity)
        {
            // Removes by token; if the entity was not held here, Remove does nothing. The entity
            // still handles its own deletion, and a notification is still sent.
            var token = entity.Token;
            _entities.Remove(token);
            entity.OnDeleted();
            NotifyCollectionChanged();
        }

        public void Delete(IEnumerable<T> entities)
        {
            // The lock keeps concurrent batch deletes apart, and the update scope merges a batch
            // into one notification.
            lock (_syncRoot)
            {
                using (GetUpdateScope())
                {
                    foreach (var entity in entities)
                    {
                        Delete(entity);
                    }
                }
            }
        }

        public T GetByToken(EntityToken token)
        {
            // Never creates an entity for the null token. Any other unknown token gets a
            // placeholder, without a notification.
            if (token.Equals(EntityToken.Null))
            {
                return null;
            }

            var entity = _entities.ContainsKey(token) ? _entities[token] : InsertNew(token);
            return entity;
        }

        public void ForEach(Action<T> action)
        {
            foreach (var entity in GetAll())
            {
                action(entity);
            }
        }

        public T GetByReference(IEntity otherEntity)
        {
            // Resolves the entity that shares otherEntity's token. If there is none and
            // otherEntity is not deleted, a placeholder is created, handed otherEntity through
            // OnChange, and announced. If otherEntity is deleted, a missing entity yields null.
            if ((otherEntity == null) || otherEntity.Token.Equals(EntityToken.Null))
            {
                return null;
            }

            var token = otherEntity.Token;
            var entity = default(T);
            if (_entities.ContainsKey(token))
            {
                entity = _entities[token];
            }

            if ((entity == null) && (otherEntity.EntityState != EntityState.Deleted))
            {
                entity = InsertNew(token);
                entity.OnChange(otherEntity);
                NotifyCollectionChanged();
            }
            return entity;
        }

        public void AddListener(IChangeListener<IRepository<T>> listener)
        {
            _broadcaster.AddListener(listener);
        }

        public void RemoveListener(IChangeListener<IRepository<T>> listener)
        {
            _broadcaster.RemoveListener(listener);
        }

        public T Single(Expression<Func<T, bool>> predicate)
        {
            // The query methods run over the live dictionary values. SearchFor and GetAll are
            // evaluated only when enumerated, so entities added or removed in the meantime affect
            // their results.
            return _entities.Values.AsQueryable().Single(predicate);
        }

        public T SingleOrDefault(Expression<Func<T, bool>> predicate)
        {
            return _entities.Values.AsQueryable().SingleOrDefault(predicate);
        }

        public IQueryable<T> SearchFor(Expression<Func<T, bool>> predicate)
        {
            return _entities.Values.AsQueryable().Where(predicate);
        }

        public IQueryable<T> GetAll()
        {
            return _entities.Values.AsQueryable();
        }

        public bool Any()
        {
            return _entities.Values.Any();
        }

        public bool Any(Func<T, bool> predicate)
        {
            return _entities.Values.Any(predicate);
        }

        public void Clear()
        {
            // ToArray takes a snapshot because Delete removes entries from the dictionary being
            // enumerated.
            foreach (var entity in GetAll().ToArray())
            {
                Delete(entity);
            }
        }

        protected void OnChange<T2>(IEnumerable<T2> entities, Func<T2, IEntity> getId) where T2 : IEntity
        {
            // The source is copied first so that changes made to it while handling do not break
            // the enumeration.
            foreach (var entity in entities.ToArray())
            {
                OnEntityChange(getId, entity);
            }
        }

        protected void OnChange<T2>(IRepository<T2> repository, Func<T2, IEntity> getId) where T2 : IEntity
        {
            // Held notifications are sent once, after the whole source repository has been
            // processed.
            using (GetUpdateScope())
            {
                foreach (var entity in repository.GetAll().ToArray())
                {
                    OnEntityChange(getId, entity);
                }
            }
        }

        private void OnEntityChange<T2>(Func<T2, IEntity> getId, T2 entity) where T2 : IEntity
        {
            // A deleted source entity removes this repository's entity with the same token, if
            // there is one. Otherwise getId picks the entity the source refers to. That entity is
            // resolved, possibly as a new placeholder, and told of the change unless it is
            // deleted.
            if (entity.EntityState == EntityState.Deleted)
            {
                if (_entities.ContainsKey(entity.Token))
                {
                    Delete(_entities[entity.Token]);
                }
            }
            else
            {
                var relatedEntity = GetByReference(getId(entity));
                if ((relatedEntity != null) && (relatedEntity.EntityState != EntityState.Deleted))
                {
                    relatedEntity.OnChange(entity);
                }
            }
        }
    }
}
