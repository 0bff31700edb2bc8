/*
 * Builds RtuUploader instances from services supplied once through the constructor. Each Create
 * call looks up the upload configuration temp folder afresh. It then passes that folder and all
 * twelve stored services into a new uploader, so every uploader from one factory works with the
 * same service instances.
 */
using System.Windows.Forms;
using NDependencyInjection.interfaces;
using Zalnemex.Utilities.Logging;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Framework.Context;
using RtuAdmin.App.Framework.Controllers;
using RtuAdmin.App.Framework.Security.RBAC;
using RtuAdmin.App.Framework.Views;
using RtuAdmin.App.Utilities;
using RtuAdmin.App.Utilities.Backups;
using RtuAdmin.App.Views.Ports;
using System;
using RtuAdmin.App.IsaGrafCs;

namespace RtuAdmin.App
{
    public class RtuUploaderFactory : IFactory<IRtuUploader>
    {
        private readonly IAccessControl _accessControl;
        private readonly IBackupService _backupService;
        private readonly ICurrentContextService _contextService;
        /// <summary>
        /// Kept as a delegate rather than a value captured here, so whoever calls it gets the
        /// system definition current at that moment, not one fixed when this factory was built.
        /// </summary>
        private readonly Func<ISystemDefinition> _getSystem;
        private readonly ILogger _logger;
        private readonly INavigationController _navigationController;
        private readonly IOwningWindow _parent;
        private readonly PortConfigDialogFactory _portConfigDialogFactory;
        private readonly IChangeListener<IProject> _projectDirtyChangedListener;
        private readonly IProjectStateListener _projectStateListener;
        private readonly IRtuLoader _rtuLoader;
        private readonly ISelectByDiscoveryController _selectByDiscoveryController;


        /// <summary>
        /// Only stores its arguments; none are null-checked here.
        /// </summary>
        public RtuUploaderFactory(PortConfigDialogFactory portConfigDialogFactory
            , ICurrentContextService contextService
            , IBackupService backupService
            , ILogger logger
            , IOwningWindow parent
            , INavigationController navigationController
            , Func<ISystemDefinition> getSystem
            , IAccessControl accessControl
            , ISelectByDiscoveryController selectByDiscoveryController
            , IRtuLoader rtuLoader
            , IChangeListener<IProject> projectDirtyChangedListener
            , IProjectStateListener projectStateListener)
        {
            _portConfigDialogFactory = portConfigDialogFactory;
            _contextService = contextService;
            _backupService = backupService;
            _logger = logger;
            _parent = parent;
            _navigationController = navigationController;
            _getSystem = getSystem;
            _accessControl = accessControl;
            _selectByDiscoveryController = selectByDiscoveryController;
            _rtuLoader = rtuLoader;
            _projectDirtyChangedListener = projectDirtyChangedListener;
            _projectStateListener = projectStateListener;
        }

        /// <summary>
        /// The param argument is not used, and every call returns a new uploader.
        /// </summary>
        public IRtuUploader Create(object param = null)
        {
            // A new ApplicationFolders is made on each call, so the temp folder path is worked out
            // each time an uploader is created.
            var tempFolder = new ApplicationFolders().UploadConfigurationTempFolder;

            // The argument order follows RtuUploader's constructor, not this factory's, with the
            // temp folder first.
            return new RtuUploader(tempFolder, _portConfigDialogFactory, _contextService, _backupService, _logger
                    , _parent, _navigationController, _getSystem, _accessControl, _selectByDiscoveryController
                    , _rtuLoader, _projectDirtyChangedListener, _projectStateListener);
        }
    }
}
