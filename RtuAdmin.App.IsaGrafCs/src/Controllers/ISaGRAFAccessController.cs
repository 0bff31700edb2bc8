/*
 * Gates the Open ISaGRAF, Build and Build-and-Export commands on one shared condition. The
 * constructor wraps the three supplied actions in commands and exposes them. The host then calls
 * Update with the RTU and install flags and the current access control. That call re-registers
 * this object as a change listener on that access control and recomputes CanExecute. Later
 * broadcasts arrive through OnChange and run the same recomputation, so the three commands are
 * always enabled or disabled together.
 */
using RtuAdmin.App.Framework;
using RtuAdmin.App.Framework.Binding;
using RtuAdmin.App.Framework.ModelLayer.Repositories.Security;
using RtuAdmin.App.Framework.Security;
using RtuAdmin.App.Framework.Security.RBAC;
using RtuAdmin.App.Utilities;
using System;

namespace RtuAdmin.App.IsaGrafCs.Controllers
{
    public class ISaGRAFAccessController : IChangeListener<IAccessControl>
    {
        private readonly DelegatingWinFormsCommand _buildCommand;
        private readonly DelegatingWinFormsCommand _buildAndExportCommand;
        private readonly DelegatingWinFormsCommand _openIsaGRAFCommand;
        private IAccessControl _authentication;
        private bool _hasLoadedRtu;
        private bool _isaGrafInstalled;

        /// <summary>
        /// The build actions ignore the command parameter; only openISaGRAF receives it.
        /// </summary>
        public ISaGRAFAccessController(Action<object> openISaGRAF, Action build, Action buildAndExport, global::Zalnemex.Utilities.Logging.ILogger logger)
        {
            _openIsaGRAFCommand = new DelegatingWinFormsCommand(openISaGRAF, new DisableBeforeExecutingStrategy());
            _buildCommand = new DelegatingWinFormsCommand(x => build(), new DisableBeforeExecutingStrategy());
            _buildAndExportCommand = new DelegatingWinFormsCommand(x => buildAndExport(), new DisableBeforeExecutingStrategy());

            OpenISaGRAFCommand = _openIsaGRAFCommand;
            BuildCommand = _buildCommand;
            BuildAndExportCommand = _buildAndExportCommand;
        }


        //
        // Properties
        public IWinformCommand OpenISaGRAFCommand { get; private set; }
        public IWinformCommand BuildCommand { get; private set; }
        public IWinformCommand BuildAndExportCommand { get; private set; }

        /// <summary>
        /// Reads _authentication without a null check; Update checks it first.
        /// </summary>
        private bool HasPermissionToDownload
        {
            get
            {
                // Security is good if there is an authenticated user or no security on project
                return _authentication.CurrentUser.HasPermission(PermissionID.CanAlterControllerConfig) || !_authentication.ProjectIsSecured;
            }
        }

        //
        // IChangeListener members
        void IChangeListener<IAccessControl>.OnChange(IAccessControl state)
        {
            // Any broadcast from the subscribed access control re-evaluates the command states
            // with the stored RTU and install flags.
            Update();
        }

        //
        // Public members
        public void OnContextChanged(IAccessControl authentication)
        {
            // remove old listener
            if (_authentication != null)
            {
                // Unregistering from the previous access control first means only the current one
                // can trigger Update; passing the same instance again removes and re-adds it.
                _authentication.Broadcaster.RemoveListener(this);
            }

            // hook the listener up
            _authentication = authentication;
            // A null context leaves no listener registered, and Update then disables all three
            // commands.
            if (_authentication != null)
            {
                _authentication.Broadcaster.AddListener(this);
            }
        }

        public void Update(bool hasLoadedRtu, bool isaGrafInstalled, IAccessControl authentication)
        {
            // The flags are stored before re-registering and recomputing so that Update() sees the
            // new values.
            _hasLoadedRtu = hasLoadedRtu;
            _isaGrafInstalled = isaGrafInstalled;

            OnContextChanged(authentication);
            Update();
        }

        //
        // Helper members
        private void Update()
        {
            // The null check comes first because HasPermissionToDownload dereferences
            // _authentication. Example: an unsecured project with ISaGRAF installed but no RTU
            // loaded gives false.
            bool canDownload = _authentication != null && HasPermissionToDownload && _isaGrafInstalled && _hasLoadedRtu;

            _openIsaGRAFCommand.CanExecute = canDownload;
            _buildCommand.CanExecute = canDownload;
            _buildAndExportCommand.CanExecute = canDownload;
        }
    }
}
