/*
 * Enables or disables five download commands from the current project, RTU and user-permission
 * state. A caller passes that state through the public Update, which also swaps the access-control
 * object via OnContextChanged so that this controller listens to its broadcaster. Later changes
 * broadcast by that object arrive through OnChange and rerun the private Update with the flags
 * stored last time. Each command wraps the action given to the constructor and is exposed
 * read-only through an IWinformCommand property.
 */
using RtuAdmin.App.Framework.Binding;
using RtuAdmin.App.Framework.ModelLayer.Repositories.Security;
using RtuAdmin.App.Framework.Security;
using RtuAdmin.App.Framework.Security.RBAC;
using RtuAdmin.App.Utilities;
using System;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.App.Downloading.Controllers
{
    public class DownloadAccessController : IChangeListener<IAccessControl>
    {
        private readonly DelegatingWinFormsCommand _downloadConfigAndLogicCommand;
        private readonly DelegatingWinFormsCommand _downloadConfigLogicAndProjectCommand;
        private readonly DelegatingWinFormsCommand _downloadConfigurationCommand;
        private readonly DelegatingWinFormsCommand _downloadFirmwareCommand;
        private readonly DelegatingWinFormsCommand _downloadLogicCommand;
        /// <summary>
        /// Null until OnContextChanged or the public Update supplies one; while it is null the
        /// private Update grants no permission.
        /// </summary>
        private IAccessControl _authentication;
        private bool _hasOpenProject;
        private bool _hasRtu;
        private bool _isGrafInstalled;
        private bool _readOnlyMode;

        public DownloadAccessController(Action<object> downloadFirmware, Action<object> downloadConfiguration, Action<object> downloadLogic, Action<object> downloadConfigAndLogic, Action<object> downloadConfigLogicAndProject, ILogger logger)
        {
            _downloadFirmwareCommand = new DelegatingWinFormsCommand(downloadFirmware);
            _downloadConfigurationCommand = new DelegatingWinFormsCommand(downloadConfiguration);
            _downloadLogicCommand = new DelegatingWinFormsCommand(downloadLogic);
            _downloadConfigAndLogicCommand = new DelegatingWinFormsCommand(downloadConfigAndLogic);
            _downloadConfigLogicAndProjectCommand = new DelegatingWinFormsCommand(downloadConfigLogicAndProject);
            DownloadFirmwareCommand = _downloadFirmwareCommand;
            DownloadConfigurationCommand = _downloadConfigurationCommand;
            DownloadLogicCommand = _downloadLogicCommand;
            DownloadConfigAndLogicCommand = _downloadConfigAndLogicCommand;
            DownloadConfigLogicAndProjectCommand = _downloadConfigLogicAndProjectCommand;
        }


        public IWinformCommand DownloadFirmwareCommand { get; private set; }
        public IWinformCommand DownloadLogicCommand { get; private set; }
        public IWinformCommand DownloadConfigAndLogicCommand { get; private set; }
        public IWinformCommand DownloadConfigurationCommand { get; private set; }
        public IWinformCommand DownloadConfigLogicAndProjectCommand { get; private set; }

        /// <summary>
        /// Granted when the current user holds the download permission, or when the project is not
        /// secured at all. It reads _authentication without a null check, so the private Update
        /// checks for null first.
        /// </summary>
        private bool HasPermission => _authentication.CurrentUser.HasPermission(PermissionID.rtu_downloads) || !_authentication.ProjectIsSecured;

        void IChangeListener<IAccessControl>.OnChange(IAccessControl state)
        {
            Update();
        }

        /// <summary>
        /// Detaches from the previous access control's broadcaster before attaching to the new one,
        /// so a replaced instance stops calling OnChange. Passing null only detaches.
        /// </summary>
        public void OnContextChanged(IAccessControl authentication)
        {
            if (_authentication != null)
            {
                _authentication.Broadcaster.RemoveListener(this);
            }
            _authentication = authentication;
            if (_authentication != null)
            {
                _authentication.Broadcaster.AddListener(this);
            }
        }

        /// <summary>
        /// Order matters here: the flags are stored and the listener is moved before the
        /// recomputation runs, so Update sees the new access control and the new flags together.
        /// </summary>
        public void Update(bool hasOpenProject, bool hasRtu, bool readOnlyMode, bool isaGrafInstalled,
            IAccessControl authentication)
        {
            _hasOpenProject = hasOpenProject;
            _hasRtu = hasRtu;
            _readOnlyMode = readOnlyMode;
            _isGrafInstalled = isaGrafInstalled;
            OnContextChanged(authentication);
            Update();
        }

        private void Update()
        {
            bool hasPermission = _authentication != null && HasPermission;
            // Firmware download stays available without permission when no project is open. For
            // example, no project and no access control gives false || true = true. The other four
            // commands need both permission and an RTU.
            _downloadFirmwareCommand.CanExecute = hasPermission || !_hasOpenProject;
            _downloadConfigurationCommand.CanExecute = hasPermission && _hasRtu;
            _downloadLogicCommand.CanExecute = hasPermission && _hasRtu;
            _downloadConfigAndLogicCommand.CanExecute = hasPermission && _hasRtu;
            _downloadConfigLogicAndProjectCommand.CanExecute = hasPermission && _hasRtu;
        }
    }
}
