using System;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Framework.ModelLayer.Models.Security;
using RtuAdmin.App.Framework.ModelLayer.Repositories.Security;
using RtuAdmin.App.Framework.Security;
using RtuAdmin.App.Framework.Security.Policy;
using RtuAdmin.App.Framework.Security.RBAC;
using RtuAdmin.App.Utilities;
using ILogger = Zalnemex.Utilities.Logging.ILogger;

namespace RtuAdmin.App.Presenters
{
    /// <summary>
    /// The access control every permission check of the main window goes through. It hands each
    /// call on to the current project's access controller, or to the application's open controller
    /// when no project is open. While the application is read-only (maintenance mode) nothing may be
    /// saved.
    /// </summary>
    public class AuthenticationAndAccessService : IAuthenticationAndAccessService, IChangeListener<IAccessControl>
    {
        private readonly IAccessControl _applicationAccessControl;
        private readonly Func<IAccessControl> _getCurrentAccessControl;
        private readonly Func<bool> _isReadOnly;
        private readonly IOwningWindow _owner;
        private readonly ILogger _logger;
        private IAccessControl _current;

        /// <summary>
        /// isUiBusy is taken as the presenter hands it in, but no check uses it: the presenter's own
        /// save marks the UI busy before it asks whether the project may be saved.
        /// </summary>
        public AuthenticationAndAccessService(IAccessControl applicationAccessControl, Func<IAccessControl> getCurrentAccessControl,
            Func<bool> isReadOnly, Func<bool> isUiBusy, IOwningWindow owner, ILogger logger)
        {
            _applicationAccessControl = applicationAccessControl;
            _getCurrentAccessControl = getCurrentAccessControl;
            _isReadOnly = isReadOnly;
            _owner = owner;
            _logger = logger;
            _current = applicationAccessControl;
            _current.Broadcaster.AddListener(this);
            Broadcaster = new StateBroadcaster<IAccessControl>(new ChangeBroadcaster<IAccessControl>());
        }

        public IStateBroadcaster<IAccessControl> Broadcaster { get; private set; }

        public void SetCurrent(IAccessControl accessController)
        {
            if (accessController == null)
            {
                accessController = _applicationAccessControl;
            }
            if (ReferenceEquals(accessController, _current))
            {
                return;
            }
            _current.Broadcaster.RemoveListener(this);
            _current = accessController;
            _current.Broadcaster.AddListener(this);
            Broadcaster.OnChange(this);
        }

        public void Reset()
        {
            SetCurrent(_applicationAccessControl);
        }

        /// <summary>
        /// Retargets the service to the current project and tells the listeners.
        /// </summary>
        public void Update()
        {
            _getCurrentAccessControl();
            Broadcaster.OnChange(this);
        }

        void IChangeListener<IAccessControl>.OnChange(IAccessControl state)
        {
            Broadcaster.OnChange(this);
        }

        public bool ProjectIsSecured => _current.ProjectIsSecured;

        public IUserModel CurrentUser => _current.CurrentUser;

        public PolicyId PolicyId => _current.PolicyId;

        public ISecurityPolicyModel Policy => _current.Policy;

        public IUserModel IsValid(string userName, string password)
        {
            return _current.IsValid(userName, password);
        }

        public bool IsValid(IUserModel user, string password)
        {
            return _current.IsValid(user, password);
        }

        public bool Login(string userName, string password)
        {
            return _current.Login(userName, password);
        }

        public bool Login(IUserModel user, string password)
        {
            return _current.Login(user, password);
        }

        public IUserModel AddUser(string userName, string password)
        {
            return _current.AddUser(userName, password);
        }

        public void ChangePassword(IUserModel user, string password)
        {
            _current.ChangePassword(user, password);
        }

        public string GetRandomPassword()
        {
            return _current.GetRandomPassword();
        }

        public void Descure()
        {
            _current.Descure();
        }

        public void MakeSecure()
        {
            _current.MakeSecure();
        }

        /// <summary>
        /// The current controller checks the permissions and tells the user. The main window's
        /// operations mark the UI busy before they check, so being busy refuses nothing here.
        /// </summary>
        public bool NotifyIfUserMayPerformOperation(params PermissionID[] soughtPermissions)
        {
            return _current.NotifyIfUserMayPerformOperation(soughtPermissions);
        }

        public bool HasPermission(PermissionID permissionId)
        {
            return _current.HasPermission(permissionId);
        }

        public bool HasPermissionToSaveProject()
        {
            return !_isReadOnly() && _current.HasPermissionToSaveProject();
        }
    }
}
