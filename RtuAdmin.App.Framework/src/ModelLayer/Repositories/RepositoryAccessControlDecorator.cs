/*
 * Wraps a repository and enforces two separate checks. Mutating members, and reading Factory,
 * require the current user to hold a fixed permission, and a denial throws before the inner
 * repository is touched. Reads go through a per-entity predicate instead. Collection queries
 * filter through the inner SearchFor. SingleOrDefault and Single turn a hidden entity into
 * default. Lookups by reference, persistence id or token throw on a hidden entity. Listeners, the
 * dirty flag, Load, update scopes and notifications pass through unchecked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using RtuAdmin.App.Framework.DataLayer;
using RtuAdmin.App.Framework.Exceptions;
using RtuAdmin.App.Framework.LegacyInterop;
using RtuAdmin.App.Framework.ModelLayer.Models;
using RtuAdmin.App.Framework.ModelLayer.Repositories.Security;
using RtuAdmin.App.Framework.Security;
using RtuAdmin.App.Utilities;

namespace RtuAdmin.App.Framework.ModelLayer.Repositories
{
    public class RepositoryAccessControlDecorator<T> : IModelFromXmlEntityRepository<T> where T : IEntity
    {
        private readonly IAuthenticationService _authentication;
        private readonly IModelFromXmlEntityRepository<T> _inner;
        /// <summary>
        /// Decides whether one entity is visible; it is called at query time, so it can depend on
        /// who is logged in at that moment.
        /// </summary>
        private readonly Func<T, bool> _predicate;
        /// <summary>
        /// Checked by every mutating member and by the Factory getter, but not by reads.
        /// </summary>
        private readonly PermissionID _requiredPermission;

        public RepositoryAccessControlDecorator(IModelFromXmlEntityRepository<T> inner, IAuthenticationService authentication,
            PermissionID requiredPermission, Func<T, bool> predicate)
        {
            _inner = inner;
            _authentication = authentication;
            _requiredPermission = requiredPermission;
            _predicate = predicate;
        }

        public T Insert(T entity)
        {
            AssertUserHasPermission();
            return _inner.Insert(entity);
        }

        public T InsertNew(object param = null)
        {
            AssertUserHasPermission();
            return _inner.InsertNew(param);
        }

        public void Delete(T entity)
        {
            AssertUserHasPermission();
            _inner.Delete(entity);
        }

        public void Delete(IEnumerable<T> entities)
        {
            AssertUserHasPermission();
            _inner.Delete(entities);
        }

        public T SingleOrDefault(Expression<Func<T, bool>> predicate)
        {
            var entity = _inner.SingleOrDefault(predicate);
            // A hidden entity comes back as default, just like "not found". If the inner call
            // returns null, the predicate receives null, so it must accept null.
            return CanAccess(entity) ? entity : default(T);
        }

        public T Single(Expression<Func<T, bool>> predicate)
        {
            var entity = _inner.Single(predicate);
            // Even Single yields default for a hidden entity rather than throwing, so callers can
            // receive null from it.
            return CanAccess(entity) ? entity : default(T);
        }

        public IQueryable<T> SearchFor(Expression<Func<T, bool>> predicate)
        {
            // The caller's predicate is applied after the access filter, so it can only narrow the
            // visible set and never reach hidden entities.
            return GetAllFilteredEntitites().Where(predicate);
        }

        public IQueryable<T> GetAll()
        {
            return GetAllFilteredEntitites();
        }

        public bool Any()
        {
            // Counts only visible entities: with one hidden entity and nothing else, this returns
            // false.
            return GetAll().Any();
        }

        public bool Any(Func<T, bool> predicate)
        {
            return GetAll().Any(predicate);
        }

        public void ForEach(Action<T> action)
        {
            // Only visible entities reach the action.
            foreach (var entity in GetAll())
            {
                action.Invoke(entity);
            }
        }

        public T GetByReference(IEntity entity)
        {
            var resolvedEntity = _inner.GetByReference(entity);
            // Lookups throw RtuAdminSecurityException for a hidden entity instead of hiding it; a
            // null result is returned unchanged.
            AssertCanAccess(resolvedEntity);
            return resolvedEntity;
        }

        public void AddListener(IChangeListener<IRepository<T>> listener)
        {
            _inner.AddListener(listener);
        }

        public void RemoveListener(IChangeListener<IRepository<T>> listener)
        {
            _inner.RemoveListener(listener);
        }

        public T GetByPersistenceId(int persistenceId)
        {
            var entity = _inner.GetByPersistenceId(persistenceId);
            AssertCanAccess(entity);
            return entity;
        }

        public bool Contains(EntityToken token)
        {
            // A token that belongs to a hidden entity gives false here, while GetByToken throws
            // for that same token.
            return GetAllFilteredEntitites().Any(x => x.Token.Equals(token));
        }

        public T GetByToken(EntityToken token)
        {
            var entity = _inner.GetByToken(token);
            AssertCanAccess(entity);
            return entity;
        }

        public bool IsDirty
        {
            get { return _inner.IsDirty; }
            set { _inner.IsDirty = value; }
        }

        public IEntityFactory<T> Factory
        {
            get
            {
                // Merely reading Factory needs the permission, so code that only inspects the
                // factory also throws on denial.
                AssertUserHasPermission();
                return _inner.Factory;
            }
        }

        public void Load()
        {
            // Loading, update scopes and notification control need no permission.
            _inner.Load();
        }

        public void Clear()
        {
            AssertUserHasPermission();
            _inner.Clear();
        }

        public IDisposable GetUpdateScope()
        {
            return _inner.GetUpdateScope();
        }

        public void HoldNotifications()
        {
            _inner.HoldNotifications();
        }

        public void ResumeNotifications()
        {
            _inner.ResumeNotifications();
        }

        public void NotifyCollectionChanged()
        {
            _inner.NotifyCollectionChanged();
        }

        private void AssertCanAccess(T entity)
        {
            // Null means "not found" and is let through, so lookups for missing ids still return
            // null.
            if (entity == null)
                return;
            if (!CanAccess(entity))
                throw new RtuAdminSecurityException();
        }

        private IQueryable<T> GetAllFilteredEntitites()
        {
            // Filtering is deferred, so the predicate runs for each entity when the query is
            // enumerated, not when it is built.
            return _inner.SearchFor(x => CanAccess(x));
        }

        private bool CanAccess(T x)
        {
            return _predicate.Invoke(x);
        }

        private void AssertUserHasPermission()
        {
            // CurrentUser is read on every call, so a change of logged-in user takes effect at
            // once.
            if (!_authentication.CurrentUser.HasPermission(_requiredPermission))
                throw new RtuAdminSecurityException();
        }
    }
}
