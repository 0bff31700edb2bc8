using System;
using System.Linq;
using RtuAdmin.App.Framework.DataLayer;
using RtuAdmin.App.Framework.DataLayer.XmlDb.Entities;
using RtuAdmin.App.Framework.LegacyInterop;
using RtuAdmin.App.Framework.ModelLayer.Repositories.Security;
using RtuAdmin.App.Framework.Security.Policy;
using RtuAdmin.App.Framework.Subscriptions;
using RtuAdmin.App.Utilities;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.App.Framework.ModelLayer.Models.Security
{
    /// <summary>
    /// A user of a security policy, over the user entity with the same token. The user's
    /// permissions are those of the policy's roles the user is a member of.
    /// </summary>
    public class UserModel : ModelBase<IUserModel, UserModel>, IUserModel
    {
        readonly IClock _clock;
        readonly UserEntity _entity;
        readonly ISecurityPolicyModel _policy;
        readonly ISecurityPolicyEntity _policyEntity;

        public UserModel(ISecurityPolicyEntity policyEntity, ISecurityPolicyModel policy, ISubscriptionService subscriptionService, EntityToken token,
                         IModelFromXmlEntityRepository<IUserModel> users, IClock clock, ILogger logger)
            : base(users, subscriptionService, token, logger)
        {
            _policyEntity = policyEntity;
            _policy = policy;
            _clock = clock;
            _entity = _policyEntity.Users.GetByToken(token);
        }

        protected override IEntity Entity
        {
            get { return _entity; }
        }

        public DateTime? WhenEdited
        {
            get { return _entity.WhenEditedUtc == DateTime.MinValue ? (DateTime?) null : _entity.WhenEditedUtc; }
            set
            {
                _entity.WhenEditedUtc = value ?? DateTime.MinValue;
                RaisePropertyChanged("WhenEdited");
            }
        }

        public string UserName
        {
            get { return _entity.UserName; }
            set
            {
                if (value == _entity.UserName)
                {
                    return;
                }
                OnIsDirty();
                _entity.UserName = value;
                RaisePropertyChanged("UserName");
            }
        }

        public string PasswordHash
        {
            get { return _entity.PasswordHash; }
            set
            {
                if (value == _entity.PasswordHash)
                {
                    return;
                }
                OnIsDirty();
                _entity.PasswordHash = value;
                RaisePropertyChanged("PasswordHash");
            }
        }

        /// <summary>
        /// The administrator of the default policy cannot be removed.
        /// </summary>
        public bool IsPermanent
        {
            get { return string.Equals(UserName, DefaultPolicyFileWriter.AdministratorUserName, StringComparison.InvariantCulture); }
        }

        public bool NotPermanent
        {
            get { return !IsPermanent; }
        }

        public string Email
        {
            get { return _entity.Email; }
            set
            {
                if (value == _entity.Email)
                {
                    return;
                }
                OnIsDirty();
                _entity.Email = value;
                RaisePropertyChanged("Email");
            }
        }

        public string Description
        {
            get { return _entity.Description; }
            set
            {
                if (value == _entity.Description)
                {
                    return;
                }
                OnIsDirty();
                _entity.Description = value;
                RaisePropertyChanged("Description");
            }
        }

        public bool Active
        {
            get { return _entity.Active; }
            set
            {
                if (value == _entity.Active)
                {
                    return;
                }
                OnIsDirty();
                _entity.Active = value;
                RaisePropertyChanged("Active");
            }
        }

        public bool Deleted
        {
            get { return _entity.Deleted; }
            set
            {
                if (value == _entity.Deleted)
                {
                    return;
                }
                OnIsDirty();
                _entity.Deleted = value;
                RaisePropertyChanged("Deleted");
            }
        }

        public bool ChangePassword
        {
            get { return _entity.ChangePassword; }
            set
            {
                if (value == _entity.ChangePassword)
                {
                    return;
                }
                OnIsDirty();
                _entity.ChangePassword = value;
                RaisePropertyChanged("ChangePassword");
            }
        }

        public bool IsInRole(string roleName)
        {
            return _policy.Roles.Any(x => !x.Deleted && x.Name == roleName && x.HasUser(this));
        }

        /// <summary>
        /// True if an active user holds every one of the permissions through a role.
        /// </summary>
        public bool HasPermission(params PermissionID[] permissionId)
        {
            if (Deleted || !Active)
            {
                return false;
            }

            var roles = _policy.Roles.GetAll().Where(x => !x.Deleted && x.HasUser(this)).ToArray();
            return permissionId.All(id => id == PermissionID.NoneRequired ||
                                          roles.Any(role => role.Permissions.Any(x => x.Id == id)));
        }

        public void LoadFrom(UserEntity entity)
        {
            using (GetUpdateScope())
            {
                UpdateFrom();
                EntityState = _entity.EntityState;
            }
        }

        public void Reset()
        {
            // Only the edit timestamp moves; no other state is reset.
            _entity.WhenEditedUtc = _clock.UtcNow;
        }

        public override void Initialise()
        {
            Subscription.StartListeningTo<UserEntity>(_entity);
            UpdateFrom();
        }

        public override void OnChange(object state)
        {
            var entity = state as UserEntity;
            if (entity != null && entity.Token.Equals(_entity.Token))
            {
                UpdateFrom();
            }
        }

        public override void OnDeleted()
        {
            base.OnDeleted();
            if (_entity.EntityState != EntityState.Deleted)
            {
                _policyEntity.Users.Delete(_entity);
            }
        }

        public void BeginEdit()
        {
        }

        public void EndEdit()
        {
        }

        public void CancelEdit()
        {
            // Cancelling the edit of a user that was never saved removes it from the policy.
            if (EntityState == EntityState.New)
            {
                _policy.Users.Delete(this);
            }
        }

        protected override void OnIsDirty()
        {
            base.OnIsDirty();
            _entity.WhenEditedUtc = _clock.UtcNow;
        }

        void UpdateFrom()
        {
            using (GetUpdateScope())
            {
                if (_entity.EntityState == EntityState.New)
                {
                    OnIsDirty();
                }
                Subscription.NotifyChanged();
            }
        }
    }
}
