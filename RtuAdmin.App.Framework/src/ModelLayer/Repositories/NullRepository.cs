/*
 * Implements a repository that holds nothing. Queries return empty or default results, listener
 * registration is ignored, and the scope and notification calls do nothing.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using RtuAdmin.App.Framework.DataLayer;
using RtuAdmin.App.Framework.LegacyInterop;
using RtuAdmin.App.Framework.ModelLayer.Models;
using RtuAdmin.App.Utilities;

namespace RtuAdmin.App.Framework.ModelLayer.Repositories
{
    public partial class NullRepository<T> : IRepository<T> where T : IEntity
    {
        public IDisposable GetUpdateScope()
        {
            return new NullDisposable();
        }

        public void HoldNotifications()
        {
        }

        public void ResumeNotifications()
        {
        }

        public void NotifyCollectionChanged()
        {
        }

        /// <summary>
        /// This is a plain auto-property, so it keeps whatever value a caller sets even though the
        /// repository holds nothing.
        /// </summary>
        public bool IsDirty { get; set; }

        public IEntityFactory<T> Factory { get; private set; }

        public T SingleOrDefault(Expression<Func<T, bool>> predicate)
        {
            // The predicate is never evaluated; for a reference type T the result is null.
            return default(T);
        }

        public IQueryable<T> GetAll()
        {
            // Each call builds a fresh empty queryable, so enumerating it always yields nothing.
            return new T[0].ToList().AsQueryable();
        }

        public bool Any()
        {
            return false;
        }

        public bool Any(Func<T, bool> predicate)
        {
            return false;
        }

        /// <summary>
        /// Listeners are not stored, so they never receive change notifications from this
        /// repository.
        /// </summary>
        public void AddListener(IChangeListener<IRepository<T>> listener)
        {
        }

        public void RemoveListener(IChangeListener<IRepository<T>> listener)
        {
        }
    }
}
