/*
 * Wraps a security policy entity and builds user, role and permission repositories over it. Dirty
 * state is combined from the model itself and the user and role repositories, and any assignment
 * to IsDirty clears all of them. The policy id moves between the unsecured project id and a new
 * GUID through Reset and MakeSecure. Each broadcaster made by CreateStateBroadcaster is kept, so
 * SuspendNotifications and ResumeNotifications pause and resume them together with the model's own
 * notifications. Save and the restore-point calls pass straight to the entity.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using IxvoRio.NWorkflow;
using RtuAdmin.App.Framework.DataLayer;
using RtuAdmin.App.Framework.DataLayer.XmlDb.Entities;
using RtuAdmin.App.Framework.Exceptions;
using RtuAdmin.App.Framework.LegacyInterop;
using RtuAdmin.App.Framework.ModelLayer.Factories;
using RtuAdmin.App.Framework.ModelLayer.Repositories;
using RtuAdmin.App.Framework.ModelLayer.Repositories.Security;
using RtuAdmin.App.Framework.Security;
using RtuAdmin.App.Framework.Security.Policy;
using RtuAdmin.App.Framework.Subscriptions;
using RtuAdmin.App.Utilities;
using Zalnemex.Utilities.Logging;
using Zalnemex.Security;


namespace RtuAdmin.App.Framework.ModelLayer.Models.Security
{
    public class SecurityPolicyModel : ModelBase<ISecurityPolicyModel, SecurityPolicyModel>, ISecurityPolicyModel, IPolicyProvider
    {
        /// <summary>
        /// Each broadcaster given to a child repository, kept so suspend and resume reach it.
        /// </summary>
        private readonly IList<IStateBroadcaster> _broadcasters = new List<IStateBroadcaster>();
        private readonly ISecurityPolicyEntity _entity;
        private readonly ILogger _logger;


        public SecurityPolicyModel(ISecurityPolicyEntity entity, ISubscriptionService subscriptionService, EntityToken token, ILogger logger, IClock clock)
            : base(new NullRepository<ISecurityPolicyModel>(), subscriptionService, token, logger)
        {
            _logger = logger;
            _entity = entity;
            Permissions = new PermissionModelRepository(_logger);
            // The user and role factories receive this model and the entity, and their
            // repositories read from the entity's user and role collections.
            Users = new UserModelRepository(CreateStateBroadcaster<IUserModel>(), new UserModelFactory(this, subscriptionService, _entity, clock, _logger), _entity.Users, _logger);
            Roles = new RoleModelRepository(CreateStateBroadcaster<IRoleModel>(), new RoleModelFactory(this, subscriptionService, _entity, clock, _logger), _entity.Roles, _logger);
        }


        protected override IEntity Entity
        {
            get
            {
                return _entity;
            }
        }


        /// <summary>
        /// The entity's live policy document: what is written into it is the open policy.
        /// </summary>
        public System.Xml.Linq.XDocument GetPolicyDocument()
        {
            return _entity.Document;
        }


        public void Save()
        {
            _entity.Save();
            // Assigning IsDirty clears the flags on this model and on the user and role
            // repositories.
            IsDirty = false;
        }


        public void Load()
        {
            // Only clears dirty flags; no data is read here.
            IsDirty = false;
        }


        public void Reload()
        {
            // Iterates over a snapshot of the roles.
            foreach (var role in Roles.GetAll().ToArray())
            {
                role.Reload();
            }
        }


        public void Clear()
        {
            // Non-permanent roles and users are deleted first, so only the permanent ones
            // remaining are reset.
            DeleteNonPermanentRoles();
            DeleteNonPermanentUsers();

            foreach (var user in Users.GetAll())
            {
                user.Reset();
            }

            foreach (var role in Roles.GetAll())
            {
                role.Reset();
            }
        }


        public void ResumeNotifications()
        {
            foreach (var stateBroadcaster in _broadcasters)
            {
                stateBroadcaster.Resume();
            }
            // Child broadcasters resume before the model's own notifications.
            base.ResumeNotifications();
        }


        public IRepository<IPermissionModel> Permissions { get; private set; }


        public IModelFromXmlEntityRepository<IUserModel> Users { get; private set; }


        public IModelFromXmlEntityRepository<IRoleModel> Roles { get; private set; }


        public bool IsDirty
        {
            get
            {
                // Permissions do not count toward dirty state.
                return base.IsDirty || Users.IsDirty || Roles.IsDirty;
            }
            set
            {
                // The assigned value is ignored: setting true or false clears every flag when
                // anything is dirty, and setting true never marks the model dirty.
                if (IsDirty)
                {
                    Users.ForEach(x => x.IsDirty = false);
                    Users.IsDirty = false;

                    Roles.ForEach(x => x.IsDirty = false);
                    Roles.IsDirty = false;

                    base.IsDirty = false;
                }
            }
        }


        public int NextRoleId
        {
            get
            {
                return _entity.NextRoleId;
            }
            set
            {
                if (value == _entity.NextRoleId)
                {
                    return;
                }
                _entity.NextRoleId = value;
                RaisePropertyChanged("NextRoleId");
            }
        }


        public void LoadFrom(ISecurityPolicyEntity entity)
        {
            using (GetUpdateScope())
            {
                UpdateFrom(entity);
                // The model is marked Clean before users and roles load, inside one update scope.
                EntityState = EntityState.Clean;

                Users.Load();
                Roles.Load();
            }
        }


        public PolicyId PolicyId
        {
            get
            {
                return _entity.Id;
            }
            private set
            {
                // A null or unchanged id is ignored and raises no PropertyChanged.
                if (value == null || value.Equals(_entity.Id))
                {
                    return;
                }
                _entity.Id = value;
                RaisePropertyChanged("PolicyId");
            }
        }


        public void Reset()
        {
            using (GetUpdateScope())
            {
                // Expects exactly one user named exactly "Admin"; SingleOrDefault throws if there
                // are two.
                var adminUser = Users.SingleOrDefault(x => x.UserName == "Admin");
                // The Admin password hash is replaced by the value GetNullHash returns.
                adminUser.PasswordHash = new UserPasswordKeyAlgorithm(new PasswordKeyAlgorithm()).GetNullHash();
                DeleteNonPermanentRoles();
                DeleteNonPermanentUsers();
                PolicyId = PolicyId.UnsecuredProjectId;
            }
        }


        public void MakeSecure()
        {
            // Only an unsecured policy can be made secure; any other id throws
            // RtuAdminSecurityException.
            if (!PolicyId.IsUnsecuredProject)
            {
                throw new RtuAdminSecurityException();
            }
            // The new id is a fresh GUID string cast to PolicyId.
            PolicyId = (PolicyId)Guid.NewGuid().ToString();
        }


        public override void Initialise()
        {
            UpdateFrom(_entity);
        }


        public override void OnChange(Object state)
        {
            var entity = state as ISecurityPolicyEntity;
            if (entity != null)
            {
                UpdateFrom(entity);
            }
        }


        public override void OnDeleted()
        {
        }


        string IDataErrorInfo.this[string columnName]
        {
            get
            {
                // Reports no validation error for any column.
                return string.Empty;
            }
        }


        string IDataErrorInfo.Error
        {
            get
            {
                return string.Empty;
            }
        }


        public void SetRestorePoint()
        {
            _entity.SetRestorePoint();
        }


        public void DiscardRestorePoint()
        {
            _entity.DiscardRestorePoint();
        }


        public void RestoreFromLastRestorePoint()
        {
            _entity.RestoreFromLastRestorePoint();
        }


        public StateBroadcaster<IRepository<T>> CreateStateBroadcaster<T>() where T : IEntity
        {
            // Each broadcaster wraps its own ChangeBroadcaster.
            var broadcaster = new StateBroadcaster<IRepository<T>>(new ChangeBroadcaster<IRepository<T>>());
            _broadcasters.Add(broadcaster);
            return broadcaster;
        }


        private void DeleteNonPermanentRoles()
        {
            foreach (var role in Roles.SearchFor(x => !x.IsPermanent).ToArray())
            {
                Roles.Delete(role);
            }

            // The next id follows the highest remaining one, e.g. remaining ids 1, 2 and 5 give 6;
            // Max throws if no roles remain.
            NextRoleId = Roles.GetAll().Max(x => x.Id) + 1;
        }


        private void DeleteNonPermanentUsers()
        {
            // Deletes from a snapshot so the repository is not changed while being enumerated.
            foreach (var user in Users.SearchFor(x => !x.IsPermanent).ToArray())
            {
                Users.Delete(user);
            }
        }


        public void SuspendNotifications()
        {
            // Holds the model's own notifications first, then suspends each child broadcaster.
            HoldNotifications();
            foreach (var stateBroadcaster in _broadcasters)
            {
                stateBroadcaster.Suspend();
            }
        }


        private void UpdateFrom(ISecurityPolicyEntity entity)
        {
            using (GetUpdateScope())
            {
                // Copies only the policy id from the entity, then notifies subscribers.
                PolicyId = entity.Id;
                Subscription.NotifyChanged();
            }
        }
    }
}
