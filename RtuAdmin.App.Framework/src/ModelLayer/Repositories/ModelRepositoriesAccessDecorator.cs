/*
 * Wraps a set of model repositories and forwards every member to the inner set, with two
 * exceptions. SecurityPolicy is replaced by an access-checking decorator. Delete refuses to remove
 * user or role models unless the current user has the ManageUsers permission. All other
 * repositories, notification control, restore points and loading pass straight through, with no
 * permission check.
 */
using System.Linq;
using RtuAdmin.App.Framework.DataLayer;
using RtuAdmin.App.Framework.Exceptions;
using RtuAdmin.App.Framework.ModelLayer.Models;
using RtuAdmin.App.Framework.ModelLayer.Models.Security;
using RtuAdmin.App.Framework.ModelLayer.Repositories.Security;
using RtuAdmin.App.Framework.Security;

namespace RtuAdmin.App.Framework.ModelLayer.Repositories
{
    public class ModelRepositoriesAccessDecorator : IModelRepositories, IRestorableRepositories
    {
        private readonly IAuthenticationService _authentication;
        private readonly IModelRepositories _inner;


        public ModelRepositoriesAccessDecorator(IModelRepositories inner, IAuthenticationService authentication)
        {
            _inner = inner;
            _authentication = authentication;
            // The decorator is built once from the inner policy present at construction, and the
            // property keeps returning that same wrapper.
            SecurityPolicy = new SecurityPolicyModelAccessDecorator(_inner.SecurityPolicy, authentication);
        }

        public void SuspendNotifications()
        {
            _inner.SuspendNotifications();
        }


        public void ResumeNotifications()
        {
            _inner.ResumeNotifications();
        }


        public StateBroadcaster<IRepository<T>> CreateStateBroadcaster<T>() where T : IEntity
        {
            return _inner.CreateStateBroadcaster<T>();
        }

        /// <summary>
        /// Device-side repositories are returned undecorated, so this class applies no access
        /// control to them.
        /// </summary>
        public IRepository<ISeFtaModel> SeFTAs
        {
            get { return _inner.SeFTAs; }
        }

        public IModelFromDbEntityRepository<IPortPassThruModel> PortPassThrus
        {
            get { return _inner.PortPassThrus; }
        }

        public IModelFromDbEntityRepository<IPortModel> Ports
        {
            get { return _inner.Ports; }
        }

        public IModelFromDbEntityRepository<IRtuModel> Rtus
        {
            get { return _inner.Rtus; }
        }

        public IModelFromDbEntityRepository<IComponentModel> Components
        {
            get { return _inner.Components; }
        }

        public IModelFromDbEntityRepository<ISlotModel> Slots
        {
            get { return _inner.Slots; }
        }

        public IModelFromDbEntityRepository<IBackplaneModel> Backplanes
        {
            get { return _inner.Backplanes; }
        }

        public IModelFromDbEntityRepository<IProtocolModel> Protocols
        {
            get { return _inner.Protocols; }
        }

        public ISecurityPolicyModel SecurityPolicy { get; private set; }

        /// <summary>
        /// Dirty state and restore points all come from the inner set, so the decorator keeps no
        /// state of its own.
        /// </summary>
        public bool IsDirty
        {
            get { return _inner.IsDirty; }
        }

        public void SetRestorePoint()
        {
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

        public void Load()
        {
            _inner.Load();
        }

        public void Delete(object item)
        {
            // IsAssignableFrom also matches any type that implements or derives from these, not
            // only the exact interfaces.
            var securityModelTypes = new[] {typeof (IUserModel), typeof (IRoleModel)};

            var user = _authentication.CurrentUser;
            // A port model is deleted whatever the user's permissions, while a user model is
            // deleted only with ManageUsers. A null item with no ManageUsers fails in GetType with
            // NullReferenceException.
            if (user.HasPermission(PermissionID.ManageUsers) || !securityModelTypes.Any(x => x.IsAssignableFrom(item.GetType())))
            {
                _inner.Delete(item);
                return;
            }
            // On denial the inner Delete is never called, so nothing is removed.
            throw new RtuAdminSecurityException();
        }
    }
}
