/*
 * Gates access behind a modal login. The dialog runs on the owning window's dispatcher, and the
 * entered credentials are then checked against the access-control service. Rejected credentials
 * produce a logged warning and an error box.
 */
using System;
using System.Windows.Forms;
using RtuAdmin.App.Framework.Security.RBAC;
using RtuAdmin.App.Utilities;
using RtuAdmin.App.Utilities.Views;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.App
{
    internal class AuthenticateUser
    {
        private readonly IAccessControl _authenticationService;
        private readonly ILogger _logger;
        private readonly IOwningWindow _parentForm;

        public AuthenticateUser(IOwningWindow parentForm, IAccessControl authenticationService, ILogger logger)
        {
            _parentForm = parentForm;
            _authenticationService = authenticationService;
            _logger = logger;
        }

        /// <summary>
        ///     Check if user is authenticated. If not, shows login form with username and password.
        /// </summary>
        public bool IsAuthenticated()
        {
            var result = DialogResult.None;
            var loginForm = new LoginForm("");
            // Dispatcher.Invoke is synchronous, so result holds the dialog's answer before the
            // check below. Cancelling or closing the dialog returns false without calling the
            // service.
            _parentForm.Dispatcher.Invoke(new Action(() => { result = loginForm.ShowDialog(_parentForm); }));
            if (result != DialogResult.OK)
            {
                return false;
            }

            if (_authenticationService.Login(loginForm.UserName, loginForm.Password))
            {
                return true;
            }

            // Reached only when the service rejects the credentials; the user sees the error box
            // and the method returns false.
            _logger.Warn("Authorization error. Incorrect password.");
            ShowInvalidPasswordMessage();
            return false;
        }

        private void ShowInvalidPasswordMessage()
        {
            _parentForm.Dispatcher.Invoke(new Action(() => MessageBox.Show(_parentForm,
                "Incorrect username or password.",
                ToolboxApplication.PROGRAMNAME, MessageBoxButtons.OK, MessageBoxIcon.Hand)));
        }
    }
}
