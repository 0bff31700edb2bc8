/*
 * Presents one role of the security policy as an editable model. It holds the role's name,
 * description and deleted flag, plus two binding lists of users and permissions that mirror the
 * username and permission-id arrays stored on the underlying RoleEntity. The Add and Remove
 * methods rewrite those entity arrays and then rebuild the lists from them. Edits made directly to
 * the bound lists flow back to the entity through the ListChanged handlers. The model listens to
 * the policy's user repository so that removed or deleted users are pruned, and every change
 * through OnIsDirty stamps WhenEditedUtc from the injected clock.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using RtuAdmin.App.Framework.DataLayer;
using RtuAdmin.App.Framework.DataLayer.XmlDb.Entities;
using RtuAdmin.App.Framework.ErrorValidation;
using RtuAdmin.App.Framework.LegacyInterop;
using RtuAdmin.App.Framework.ModelLayer.Repositories.Security;
using RtuAdmin.App.Framework.Subscriptions;
using RtuAdmin.App.Utilities;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.App.Framework.ModelLayer.Models.Security
{
    public class RoleModel : ModelBase<IRoleModel, RoleModel>, IRoleModel
    {
        /// <summary>
        ///     Maximum length of the <see cref="Name" />.
        /// </summary>
        public const int MaximumNameLength = 50;

        readonly IClock _clock;
        readonly RoleEntity _entity;
        readonly ILogger _logger;
        readonly ISecurityPolicyModel _policy;
        readonly ISecurityPolicyEntity _policyEntity;

        public RoleModel(ISecurityPolicyEntity policyEntity, ISecurityPolicyModel policy, ISubscriptionService subscriptionService, EntityToken token, IClock clock, ILogger logger)
            : base(policy.Roles, subscriptionService, token, logger)
        {
            _policyEntity = policyEntity;
            _policy = policy;
            _logger = logger;
            _clock = clock;

            // The entity must be fetched before LoadPermissions runs, because that method reads
            // Name from it.
            _entity = _policyEntity.Roles.GetByToken(token);

            Users = new SynchronisableBindingList<IUserModel>();
            Permissions = new SynchronisableBindingList<IPermissionModel>();

            // The lists are filled before the ListChanged handlers are attached, so this first
            // load does not go through the handlers that rewrite the entity and mark it dirty.
            LoadPermissions();
            SynchroniseUsersFromEntity();

            Users.ListChanged += UsersListChanged;
            Permissions.ListChanged += PermissionsListChanged;

            // Subscribes this model to the user repository so that
            // OnChange(IRepository<IUserModel>) runs on user changes; OnDeleted removes the
            // subscription.
            _policy.Users.AddListener(this);
        }

        protected override IEntity Entity
        {
            get { return _entity; }
        }

        static string DefaultAdministratorRoleName
        {
            get { return "Administrator"; }
        }

        public void OnChange(IRepository<IUserModel> state)
        {
            // Any change to the user repository prunes this role's users that are no longer in the
            // repository or are flagged Deleted.
            RemoveDeletedUsers();
        }

        public int Id
        {
            get { return _entity.Id; }
            set
            {
                // The equality guard stops an unchanged value from marking the role dirty or
                // raising PropertyChanged.
                if (value == _entity.Id)
                {
                    return;
                }
                OnIsDirty();
                _entity.Id = value;
                RaisePropertyChanged("Id");
            }
        }

        public SynchronisableBindingList<IUserModel> Users { get; private set; }

        public SynchronisableBindingList<IPermissionModel> Permissions { get; private set; }

        public bool Deleted
        {
            get { return _entity.Deleted; }
            set
            {
                if (value.Equals(_entity.Deleted))
                {
                    return;
                }

                // Deleting a role clears its stored users, permissions and description on the
                // entity; setting Deleted back to false does not restore them.
                if (value)
                {
                    _entity.Users = new string[0];
                    _entity.Permissions = new int[0];
                    _entity.Description = string.Empty;
                }

                _entity.Deleted = value;
                OnIsDirty();
                RaisePropertyChanged("Deleted");
            }
        }

        public void Reset()
        {
            // This only restamps the edit time; it does not revert any field.
            _entity.WhenEditedUtc = _clock.UtcNow;
        }

        public bool HasUser(IUserModel userModel)
        {
            return Users.Any(x => x.Equals(userModel));
        }

        public bool HasUser(string username)
        {
            // Compares user names with ordinal, case-sensitive equality.
            return Users.Any(x => x.UserName.Equals(username));
        }

        public void Add(IPermissionModel permission)
        {
            // The new id is appended and Distinct collapses repeats, so stored ids [3,5] plus 5
            // stay [3,5]; ids must stay unique for LoadPermissions' ToDictionary.
            var ids = new List<int>(_entity.Permissions) {(int) permission.Id};
            _entity.Permissions = ids.Distinct().ToArray();
            LoadPermissions();
            OnIsDirty();
        }

        public void Remove(IPermissionModel permission)
        {
            var ids = new List<int>(_entity.Permissions);
            // List.Remove drops only the first occurrence, and Distinct then collapses any
            // remaining duplicates.
            ids.Remove((int) permission.Id);
            _entity.Permissions = ids.Distinct().ToArray();
            LoadPermissions();
            OnIsDirty();
        }

        public void Reload()
        {
            UpdateFrom();
        }

        public void Add(IUserModel user)
        {
            // As with permissions, Distinct keeps each user name once, e.g. ["ann","bob"] plus
            // "bob" stays ["ann","bob"].
            var names = new List<string>(_entity.Users) {user.UserName};
            _entity.Users = names.Distinct().ToArray();
            SynchroniseUsersFromEntity();
            OnIsDirty();
        }

        public void Remove(IUserModel user)
        {
            Remove(new[] {user});
        }

        public void Remove(IEnumerable<IUserModel> users)
        {
            // A lookup gives membership tests that tolerate repeated user names in the input.
            // RemoveAll then drops every stored name that matches, e.g. ["ann","bob","cy"] minus
            // bob gives ["ann","cy"].
            var names = users.ToLookup(x => x.UserName);
            var remainingUsers = new List<string>(_entity.Users);
            remainingUsers.RemoveAll(names.Contains);
            _entity.Users = remainingUsers.Distinct().ToArray();
            SynchroniseUsersFromEntity();
            OnIsDirty();
        }

        [UniqueNameValidationAttribute(ErrorMessage = "The name must be unique.")]
        [NoLeadingOrTrailingSpacesValidation(1, MaximumNameLength)]
        public string Name
        {
            get { return _entity.Name; }
            set
            {
                if (value == _entity.Name)
                {
                    return;
                }
                OnIsDirty();
                _entity.Name = value;
                RaisePropertyChanged("Name");
            }
        }

        [NoLeadingOrTrailingSpacesValidation(0, 200)]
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

        public bool NotPermanent
        {
            get { return !IsPermanent; }
        }

        public bool IsPermanent
        {
            get { return _entity.Permanent; }
        }

        public override void Initialise()
        {
            // Starts listening for changes to this entity before the first load, so later edits
            // reach OnChange(object).
            Subscription.StartListeningTo<RoleEntity>(_entity);
            UpdateFrom();
        }

        public override void OnChange(object state)
        {
            var entity = state as RoleEntity;
            // Ignores notifications for other roles by comparing Ids.
            if (entity != null && entity.Id == _entity.Id)
            {
                UpdateFrom();
            }
        }

        public override void OnDeleted()
        {
            // Unsubscribes from the user repository first, then deletes the entity only if it is
            // not already in the Deleted state, so a repeated deletion does not delete it twice.
            _policy.Users.RemoveListener(this);

            base.OnDeleted();
            if (_entity.EntityState != EntityState.Deleted)
            {
                _policyEntity.Roles.Delete(_entity);
            }
            Users.ListChanged -= UsersListChanged;
            Permissions.ListChanged -= PermissionsListChanged;
        }

        public void LoadFrom(RoleEntity entity)
        {
            // Rebuilds the lists from the held entity and copies that entity's state onto the
            // model inside one update scope.
            using (GetUpdateScope())
            {
                UpdateFrom();
                EntityState = _entity.EntityState;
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
            // Cancelling removes the role from the policy only when it was never saved; an
            // existing role keeps any edits already written to its entity.
            if (EntityState == EntityState.New)
            {
                _policy.Roles.Delete(this);
            }
        }

        void PermissionsListChanged(object sender, ListChangedEventArgs e)
        {
            // The dictionary serves only as a set of ItemAdded and ItemDeleted; its values are
            // unused, and other change types leave the entity alone.
            var listChangedTypes = new Dictionary<ListChangedType, bool>
                {{ListChangedType.ItemAdded, false}, {ListChangedType.ItemDeleted, false}};

            if (listChangedTypes.ContainsKey(e.ListChangedType))
            {
                // Ids are sorted ascending, so a list holding 7 and 2 gives [2,7]. A stored array
                // of [7,2] therefore differs and is rewritten and marked Dirty, even though only
                // the order changed.
                var permissions = Permissions.Select(x => x.Id)
                    .OrderBy(x => x)
                    .Cast<int>()
                    .ToArray();

                if (!_entity.Permissions.SequenceEqual(permissions))
                {
                    EntityState = EntityState.Dirty;
                    _entity.Permissions = permissions;
                }
            }
            ListChanged(sender, e);
            RaisePropertyChanged("Permissions");
        }

        void UsersListChanged(object sender, ListChangedEventArgs e)
        {
            var listChangedTypes = new Dictionary<ListChangedType, bool>
                {{ListChangedType.ItemAdded, false}, {ListChangedType.ItemDeleted, false}};

            if (listChangedTypes.ContainsKey(e.ListChangedType))
            {
                // Unlike the permissions handler, this one rewrites the sorted names and marks the
                // entity Dirty on every add or delete without comparing first.
                _entity.Users = Users.Select(x => x.UserName).OrderBy(x => x)
                    .ToArray();
                EntityState = EntityState.Dirty;
            }
            ListChanged(sender, e);
            RaisePropertyChanged("Users");
        }

        void ListChanged(object sender, ListChangedEventArgs e)
        {
            // Only an item's own property change is forwarded to subscribers; adds and deletes
            // reach them through the entity rewrite and PropertyChanged.
            if (e.ListChangedType == ListChangedType.ItemChanged)
            {
                Subscription.NotifyChanged();
            }
        }

        protected override void OnIsDirty()
        {
            base.OnIsDirty();
            // Every dirty mark also restamps WhenEditedUtc, which is why Reset can reuse the same
            // field.
            _entity.WhenEditedUtc = _clock.UtcNow;
        }

        void UpdateFrom()
        {
            using (GetUpdateScope())
            {
                LoadPermissions();
                SynchroniseUsersFromEntity();
                // A role that has not been saved yet is marked dirty on load so that it gets
                // persisted.
                if (_entity.EntityState == EntityState.New)
                {
                    OnIsDirty();
                }
                Subscription.NotifyChanged();
            }
        }

        void SynchroniseUsersFromEntity()
        {
            using (GetUpdateScope())
            {
                // Usernames with no match among the policy users resolve to null and are filtered
                // out; the entity array itself keeps them.
                Users.Synchronise((from username in _entity.Users select GetUser(username)).Where(x => x != null).ToArray());
            }
        }

        void LoadPermissions()
        {
            using (GetUpdateScope())
            {
                // The comparison is case-sensitive, so only the exact name "Administrator"
                // receives every permission in the policy, whatever ids are stored.
                if (Name.Equals(DefaultAdministratorRoleName, StringComparison.InvariantCulture))
                {
                    Permissions.Synchronise(_policy.Permissions.GetAll().ToArray());
                }
                else
                {
                    // ToDictionary requires unique ids, which Add and Remove preserve with
                    // Distinct. The resulting permission list is ordered by permission name, not
                    // by id.
                    var permissionIdLookup = _entity.Permissions.ToDictionary(k => (PermissionID) k, v => v);
                    Permissions.Synchronise(
                        _policy.Permissions.SearchFor(x => permissionIdLookup.ContainsKey(x.Id))
                            .OrderBy(x => x.Name)
                            .ToArray()
                        );
                }
            }
        }

        void RemoveDeletedUsers()
        {
            using (GetUpdateScope())
            {
                // A user is kept only if the policy still holds it and it is not Deleted; the
                // survivors' names are stored sorted, and the list is then rebuilt from them.
                var activeUsers = Users.Where(x => _policy.Users.Any(y => y.Equals(x)) && !x.Deleted);
                _entity.Users = activeUsers.Select(x => x.UserName).OrderBy(x => x).ToArray();
                SynchroniseUsersFromEntity();
            }
        }

        IUserModel GetUser(string username)
        {
            // SingleOrDefault returns null when no user has this name and throws when two users
            // share it.
            return _policy.Users.SingleOrDefault(x => x.UserName.Equals(username, StringComparison.InvariantCulture));
        }

        sealed class UniqueNameValidationAttribute : ValidationAttribute
        {
            public override bool IsValid(object value)
            {
                // The real check needs the validation context and lives in the overload below.
                return true;
            }

            protected override ValidationResult IsValid(object value, ValidationContext validationContext)
            {
                var name = (string) value;
                var model = (RoleModel) validationContext.ObjectInstance;

                // Counts other, non-deleted roles with exactly the same name, excluding this
                // instance by reference. Any match fails validation, but "Ops" and "ops" count as
                // different names.
                var roleNameCount = model._policy.Roles.GetAll()
                    .Count(x => !ReferenceEquals(x, model) && x.Name.Equals(name) && !x.Deleted);

                if (roleNameCount > 0)
                {
                    return new ValidationResult("The name must be unique.");
                }
                return base.IsValid(value, validationContext);
            }
        }
    }
}
