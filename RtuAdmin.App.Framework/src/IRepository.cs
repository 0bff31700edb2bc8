/*
 * The general repository contract for entities of T. It covers insert, delete, LINQ-style queries,
 * lookups by reference, persistence id or token, and change listeners. IsDirty can be both read
 * and set, and Factory exposes the entity factory.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using NWorkflow = IxvoRio.NWorkflow;
using RtuAdmin.App.Framework.DataLayer;
using RtuAdmin.App.Framework.LegacyInterop;
using RtuAdmin.App.Framework.ModelLayer.Repositories;
using RtuAdmin.App.Utilities;

namespace RtuAdmin.App.Framework
{
    public interface IRepository<T> : IHoldableNotifier where T : IEntity
    {
        bool IsDirty { get; set; }
        IEntityFactory<T> Factory { get; }

        T Insert(T entity);
        /// <summary>
        /// InsertNew takes an optional untyped parameter that defaults to null, the same shape as
        /// IFactory.Create.
        /// </summary>
        T InsertNew(object param = null);
        void Delete(T entity);
        void Delete(IEnumerable<T> entities);
        /// <summary>
        /// SingleOrDefault, SearchFor and Single take expression trees, which a provider behind
        /// IQueryable can translate. Any takes a plain Func delegate instead.
        /// </summary>
        T SingleOrDefault(Expression<Func<T, bool>> predicate);
        IQueryable<T> SearchFor(Expression<Func<T, bool>> predicate);
        IQueryable<T> GetAll();
        bool Any();
        bool Any(Func<T, bool> predicate);
        void ForEach(Action<T> action);
        /// <summary>
        /// Entities can be looked up by another entity's reference, by persistence id, or by
        /// EntityToken; Contains checks a token without fetching the entity.
        /// </summary>
        T GetByReference(IEntity entity);
        /// <summary>
        /// The listener type is IChangeListener&lt;IRepository&lt;T&gt;&gt;, so listeners receive
        /// the repository itself as the changed value.
        /// </summary>
        void AddListener(IChangeListener<IRepository<T>> listener);
        void RemoveListener(IChangeListener<IRepository<T>> listener);
        T GetByPersistenceId(int persistenceId);
        bool Contains(EntityToken token);
        T GetByToken(EntityToken token);
        T Single(Expression<Func<T, bool>> predicate);
    }
}
