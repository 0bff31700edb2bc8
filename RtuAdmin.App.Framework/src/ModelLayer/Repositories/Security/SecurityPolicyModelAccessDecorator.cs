/*
 * Wraps a security policy model and forwards every member to the inner model, except Users and
 * Roles. Those two are replaced by access-control decorators built in the constructor. For users,
 * changes need ManageUsers, and reads show only entries for which the current user's IsSelfOrOwned
 * is true. For roles, both changes and reads need ManageUsers, so a user without that permission
 * sees no roles.
 */
using System;
using RtuAdmin.App.Framework.DataLayer;
using RtuAdmin.App.Framework.DataLayer.XmlDb.Entities;
using RtuAdmin.App.Framework.Exceptions;
using RtuAdmin.App.Framework.ModelLayer.Models;
using RtuAdmin.App.Framework.ModelLayer.Models.Security;
using RtuAdmin.App.Framework.Security;
using RtuAdmin.App.Framework.Security.Policy;
using RtuAdmin.App.Framework.LegacyInterop;
using RtuAdmin.App.Utilities;

namespace RtuAdmin.App.Framework.ModelLayer.Repositories.Security
{
    public class SecurityPolicyModelAccessDecorator : ISecurityPolicyModel
    {
        private readonly ISecurityPolicyModel _inner;

        public SecurityPolicyModelAccessDecorator(ISecurityPolicyModel inner, IAuthenticationService authentication)
        {
            _inner = inner;
            // The lambda reads authentication.CurrentUser on each check, so visibility follows
            // whoever is logged in when a query runs, not who was logged in at construction.
            Users = new RepositoryAccessControlDecorator<IUserModel>(_inner.Users, authentication, PermissionID.ManageUsers,
                x => authentication.CurrentUser.IsSelfOrOwned(x));
            // Without ManageUsers, Roles looks empty, SingleOrDefault returns null, and GetByToken
            // throws RtuAdminSecurityException.
            Roles = new RepositoryAccessControlDecorator<IRoleModel>(_inner.Roles, authentication, PermissionID.ManageUsers,
                x => authentication.CurrentUser.HasPermission(PermissionID.ManageUsers));
        }

        public void OnChange(object state)
        {
            _inner.OnChange(state);
        }

        public EntityToken Token
        {
            get { return _inner.Token; }
        }

        public int PersistenceId
        {
            get { return _inner.PersistenceId; }
            set { _inner.PersistenceId = value; }
        }

        public EntityState EntityState
        {
            get { return _inner.EntityState; }
            set { _inner.EntityState = value; }
        }

        public void Initialise()
        {
            _inner.Initialise();
        }

        public void OnDeleted()
        {
            _inner.OnDeleted();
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

        public bool IsSelfOrOwned(IEntity entity)
        {
            return _inner.IsSelfOrOwned(entity);
        }

        public bool IsDirty
        {
            get { return _inner.IsDirty; }
            set { _inner.IsDirty = value; }
        }

        public string this[string columnName]
        {
            get { return _inner[columnName]; }
        }

        public string Error
        {
            get { return _inner.Error; }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged
        {
            // Handlers are attached directly to the inner model's event.
            add { _inner.PropertyChanged += value; }
            remove { _inner.PropertyChanged -= value; }
        }

        public PolicyId PolicyId
        {
            get { return _inner.PolicyId; }
        }

        public int NextRoleId
        {
            get { return _inner.NextRoleId; }
            // The setter writes straight through with no permission check.
            set { _inner.NextRoleId = value; }
        }

        public void Reset()
        {
            _inner.Reset();
        }

        public void MakeSecure()
        {
            _inner.MakeSecure();
        }

        /// <summary>
        /// Permissions is returned from the inner model without any access-control wrapping.
        /// </summary>
        public IRepository<IPermissionModel> Permissions
        {
            get { return _inner.Permissions; }
        }

        /// <summary>
        /// Users and Roles are fixed at construction and wrap the repositories the inner model
        /// exposed at that moment.
        /// </summary>
        public IModelFromXmlEntityRepository<IUserModel> Users { get; private set; }

        public IModelFromXmlEntityRepository<IRoleModel> Roles { get; private set; }

        /// <summary>
        /// Loading, saving, resetting and MakeSecure all call the inner model with no permission
        /// check.
        /// </summary>
        public void LoadFrom(ISecurityPolicyEntity entity)
        {
            _inner.LoadFrom(entity);
        }

        public void Save()
        {
            _inner.Save();
        }

        public void Load()
        {
            _inner.Load();
        }

        public void Reload()
        {
            _inner.Reload();
        }

        public void Clear()
        {
            // This clears through the inner model directly, so the ManageUsers check that
            // Users.Clear and Roles.Clear apply is not involved here.
            _inner.Clear();
        }


        public void SetRestorePoint()
        {
            // Restore points are kept entirely by the inner model; this wrapper holds none.
            _inner.SetRestorePoint();
        }


        public void DiscardRestorePoint()
        {
            _inner.DiscardRestorePoint();
        }


        public void RestoreFromLastRestorePoint()
        {
            _inner.RestoreFromLastRestorePoint();
        }
    }
}
