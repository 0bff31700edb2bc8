/*
 * Serves a fixed, read-only set of three permissions, built once in the constructor. Queries run
 * LINQ over that array. Calls that would add or delete permissions throw
 * RtuAdminReadOnlyException, and token or entity lookups throw InvalidOperationException. Listener
 * registration and notification hold/resume are accepted and do nothing, because the set never
 * changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RtuAdmin.App.Framework.DataLayer;
using RtuAdmin.App.Framework.Exceptions;
using RtuAdmin.App.Framework.LegacyInterop;
using RtuAdmin.App.Framework.ModelLayer.Models;
using RtuAdmin.App.Framework.ModelLayer.Models.Security;
using RtuAdmin.App.Utilities;
using Zalnemex.Utilities.Logging;
using System.Linq.Expressions;

namespace RtuAdmin.App.Framework.ModelLayer.Repositories.Security
{
    public class PermissionModelRepository : IRepository<IPermissionModel>, IHoldableNotifier
    {
        private readonly ILogger _logger;
        private readonly IPermissionModel[] _privileges;

        public PermissionModelRepository(ILogger logger)
        {
            // The child logger must be assigned before the array below is built, because each
            // PermissionModel receives _logger. If the order were reversed they would get null.
            _logger = logger.GetChild("Privileges");
            _privileges = new IPermissionModel[]
            {
                new PermissionModel(PermissionID.ManageUsers, "Manage users", "users.manage", "Can view, add, remove, and edit users.", this, _logger),
                new PermissionModel(PermissionID.Configure, "Configure", "configure", "Can configure a project and save changes.", this, _logger),
                new PermissionModel(PermissionID.Download, "Download", "online.download", "Can download configuration, logic, or firmware to RTUs.", this, _logger),
            };
        }

        public IPermissionModel Insert(IPermissionModel entity)
        {
            throw new RtuAdminReadOnlyException();
        }

        public IPermissionModel InsertNew(object param = null)
        {
            throw new RtuAdminReadOnlyException();
        }

        public void Delete(IPermissionModel entity)
        {
            throw new RtuAdminReadOnlyException();
        }

        public void Delete(IEnumerable<IPermissionModel> entities)
        {
            throw new RtuAdminReadOnlyException();
        }

        /// <summary>
        /// Uses LINQ Single, so zero or several matches throw InvalidOperationException.
        /// </summary>
        public IPermissionModel Single(Expression<Func<IPermissionModel, bool>> predicate)
        {
            return GetAll().Single(predicate);
        }

        public IPermissionModel SingleOrDefault(Expression<Func<IPermissionModel, bool>> predicate)
        {
            return GetAll().SingleOrDefault(predicate);
        }

        /// <summary>
        /// AsQueryable over an array gives an in-memory query. The expression runs as ordinary code
        /// against the three permissions.
        /// </summary>
        public IQueryable<IPermissionModel> SearchFor(Expression<Func<IPermissionModel, bool>> predicate)
        {
            return GetAll().Where(predicate);
        }

        public IQueryable<IPermissionModel> GetAll()
        {
            return _privileges.AsQueryable();
        }

        public bool Any()
        {
            return _privileges.Any();
        }

        public bool Any(Func<IPermissionModel, bool> predicate)
        {
            return _privileges.Any(predicate);
        }

        public void ForEach(Action<IPermissionModel> action)
        {
            foreach (var privilege in _privileges)
            {
                action(privilege);
            }
        }

        public IPermissionModel GetByReference(IEntity entity)
        {
            throw new InvalidOperationException();
        }

        public void AddListener(IChangeListener<IRepository<IPermissionModel>> listener)
        {
        }

        public void RemoveListener(IChangeListener<IRepository<IPermissionModel>> listener)
        {
        }

        /// <summary>
        /// Throws InvalidOperationException when no permission, or more than one, has this id.
        /// </summary>
        public IPermissionModel GetByPersistenceId(int persistenceId)
        {
            return _privileges.Single(x => x.PersistenceId == persistenceId);
        }

        public bool Contains(EntityToken token)
        {
            throw new InvalidOperationException();
        }

        public IPermissionModel GetByToken(EntityToken token)
        {
            throw new InvalidOperationException();
        }

        /// <summary>
        /// A plain stored flag that nothing in this class sets or reads.
        /// </summary>
        public bool IsDirty { get; set; }

        public IEntityFactory<IPermissionModel> Factory { get; private set; }

        /// <summary>
        /// Returns a NullDisposable, so scoped updates here have nothing to hold back.
        /// </summary>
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

        public IPermissionModel Create()
        {
            throw new RtuAdminReadOnlyException();
        }
    }
}
