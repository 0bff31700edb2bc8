using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using RtuAdmin.App.Framework.DataLayer;
using RtuAdmin.App.Framework.LegacyInterop;

namespace RtuAdmin.App.Framework.ModelLayer.Repositories
{
    public partial class NullRepository<T>
    {
        /// <summary>
        /// Nothing is stored: the entity is handed back as it came.
        /// </summary>
        public T Insert(T entity)
        {
            return entity;
        }

        public T InsertNew(object param = null)
        {
            return default(T);
        }

        public void Delete(T entity)
        {
        }

        public void Delete(IEnumerable<T> entities)
        {
        }

        public IQueryable<T> SearchFor(Expression<Func<T, bool>> predicate)
        {
            return GetAll().Where(predicate);
        }

        public void ForEach(Action<T> action)
        {
        }

        public T GetByReference(IEntity entity)
        {
            return default(T);
        }

        public T GetByPersistenceId(int persistenceId)
        {
            return default(T);
        }

        public bool Contains(EntityToken token)
        {
            return false;
        }

        public T GetByToken(EntityToken token)
        {
            return default(T);
        }

        /// <summary>
        /// Follows the LINQ rule, so on an empty repository it always throws.
        /// </summary>
        public T Single(Expression<Func<T, bool>> predicate)
        {
            return GetAll().Single(predicate);
        }
    }
}
