using System;
using System.Windows.Input;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Framework.Binding;
using RtuAdmin.App.Framework.ModelLayer.Models.Security;
using RtuAdmin.App.Framework.Security.RBAC;
using RtuAdmin.App.Framework.Synchronisation;
using RtuAdmin.App.Utilities;

namespace RtuAdmin.Users.Commands
{
    /// <summary>
    /// Secures an unsecured project: the Admin user sets a password through the password prompt,
    /// then the policy is made secure and saved. Cancelling the prompt leaves the project as it was.
    /// </summary>
    public class SecureProjectCommand : CommandBase, ICommand
    {
        private readonly IAccessControl _authentication;
        private readonly IProject _project;
        private readonly IOwningWindow _parentView;
        private readonly Func<IUserModel, IAccessControl, string, bool> _promptUserToAuthenticate;

        public SecureProjectCommand(IAccessControl authentication, IProject project, IOwningWindow parentView,
                                    Func<IUserModel, IAccessControl, string, bool> promptUserToAuthenticate)
        {
            _authentication = authentication;
            _project = project;
            _parentView = parentView;
            _promptUserToAuthenticate = promptUserToAuthenticate;
        }

        public void Execute(object parameter)
        {
            _project.Dispatcher.Invoke(() =>
            {
                // In an unsecured project the current user is the Admin user.
                var passwordSet = false;
                _parentView.Dispatcher.Invoke(() => passwordSet = _promptUserToAuthenticate(_authentication.CurrentUser, _authentication, "Secure Project"));
                if (passwordSet)
                {
                    _authentication.MakeSecure();
                    _project.SavePolicy();
                }
            },
            CommandQueuePriority.UserAction);
        }

        public bool CanExecute(object parameter)
        {
            // Only offered while the project is unsecured.
            return !_authentication.ProjectIsSecured && IsEnabled(parameter);
        }

        public event EventHandler CanExecuteChanged;
    }
}
