using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using NDependencyInjection.interfaces;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Framework.Controllers;
using RtuAdmin.App.Framework.Context;
using RtuAdmin.App.Framework.Synchronisation;
using RtuAdmin.App.Framework.Threading;
using RtuAdmin.App.Framework.Views;
using RtuAdmin.App.IsaGrafCs;
using RtuAdmin.App.Isagraf;
using RtuAdmin.App.Migration;
using RtuAdmin.App.Utilities;
using RtuAdmin.App.Utilities.Backups;
using Zalnemex.Utilities;
using Zalnemex.Utilities.Logging;
using ILogger = Zalnemex.Utilities.Logging.ILogger;

namespace RtuAdmin.App
{
    /// <summary>
    /// The open projects, the one selected in the tree (Current) and the command queue all project
    /// work runs on. New projects are copies of the default project, made in the temporary
    /// projects folder and brought up to the current schema.
    /// </summary>
    public class ProjectCollection : IProjectCollection, IEnumerable<ToolboxProject>, IChangeListener<ICommandQueue>
    {
        private const string NewProjectName = "New Project";
        private static ICommandQueue _sharedQueue;
        private static ILogger _staticLogger;
        private readonly List<ToolboxProject> _projects = new List<ToolboxProject>();
        private readonly ICurrentProjectService _currentProjectService;
        private readonly ILogger _logger;
        private readonly object _syncRoot = new object();
        private int _busyCount;

        public ProjectCollection(IMainView view, ICurrentProjectService currentProjectService, ILogger logger)
        {
            _currentProjectService = currentProjectService;
            _logger = logger.GetChild("Projects");
            _staticLogger = _logger;
            Dispatcher = view.Dispatcher;
            CommandQueue = SharedQueue;
        }

        /// <summary>
        /// Told before any project is saved.
        /// </summary>
        public static ChangeBroadcaster<PreSaveNotificationEvent> PreSaveBroadcaster { get; set; }

        /// <summary>
        /// The UI thread's dispatcher.
        /// </summary>
        public static IDispatcher Dispatcher { get; private set; }

        public static string Tempfolder => new ApplicationFolders().TempProjectsFolder;

        /// <summary>
        /// The default project shipped beside the program, the template of every new project and
        /// the source the migrators merge class tables from; its database is made at first use.
        /// </summary>
        public static string Defaultproject =>
            DefaultProjectDatabase.EnsureCreated(Path.Combine(Application.StartupPath, "Default Project"), ToolboxApplication.Brand.ProjectFile);

        private static ICommandQueue SharedQueue
        {
            get
            {
                if (_sharedQueue == null)
                {
                    _sharedQueue = new CommandQueue(new SingleThreadDispatcher(Logger, "CommandQueue"), new NullChangeListener<ICommandQueue>(), Logger);
                }
                return _sharedQueue;
            }
        }

        private static ILogger Logger => _staticLogger ?? ZenmezoLogger.GetRootLogger("Projects");

        public ICommandQueue CommandQueue { get; private set; }

        public bool IsLoading => _projects.Any(x => x.LoadState == LoadState.Loading);

        public bool IsBusy
        {
            get { lock (_syncRoot) return _busyCount > 0; }
        }

        public ToolboxProject Current
        {
            get { return _currentProjectService.Project as ToolboxProject; }
            set
            {
                if (!ReferenceEquals(_currentProjectService.Project, value))
                {
                    _currentProjectService.Set(value);
                }
            }
        }

        public int Count => _projects.Count;

        public IEnumerator<ToolboxProject> GetEnumerator()
        {
            return _projects.ToList().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        void IChangeListener<ICommandQueue>.OnChange(ICommandQueue state)
        {
        }

        public bool Contains(ToolboxProject project)
        {
            return _projects.Contains(project);
        }

        /// <summary>
        /// Adds the project unless it is already in the collection.
        /// </summary>
        public void UniqueAdd(ToolboxProject project)
        {
            if (!_projects.Contains(project))
            {
                _projects.Add(project);
            }
        }

        public void Remove(ToolboxProject project)
        {
            _projects.Remove(project);
            if (ReferenceEquals(Current, project))
            {
                Current = null;
            }
        }

        /// <summary>
        /// The open project whose folder holds the given path.
        /// </summary>
        public ToolboxProject FindProject(string path)
        {
            string fullPath = Path.GetFullPath(path);
            return _projects.FirstOrDefault(x => fullPath.StartsWith(x.ProjectPath, StringComparison.OrdinalIgnoreCase));
        }

        public IQueuedOperation Invoke(Action action, CommandQueuePriority priority)
        {
            return CommandQueue.Invoke(this, action, priority);
        }

        public IQueuedOperation Enqueue(Action action, CommandQueuePriority priority)
        {
            return CommandQueue.Enqueue(this, action, priority);
        }

        /// <summary>
        /// The collection is busy until the returned scope is disposed.
        /// </summary>
        public IDisposable EnterBusyScope()
        {
            lock (_syncRoot)
            {
                _busyCount++;
            }
            return new BusyScope(this);
        }

        /// <summary>
        /// Tells each project's listeners that its changed state may have moved.
        /// </summary>
        public void UpdateChanged()
        {
            foreach (ToolboxProject project in _projects.ToList())
            {
                project.SetBusyState(project.BusyState);
            }
        }

        /// <summary>
        /// Returns a negative value when the name is empty or another open project already has it,
        /// else the number of open projects checked.
        /// </summary>
        public int CheckProjectName(ToolboxProject project, string name)
        {
            if (string.IsNullOrWhiteSpace(name))
            {
                return -1;
            }
            int checkedCount = 0;
            foreach (ToolboxProject other in _projects)
            {
                if (ReferenceEquals(other, project))
                {
                    continue;
                }
                if (string.Equals(other.ProjectDisplayName, name.Trim(), StringComparison.OrdinalIgnoreCase))
                {
                    return -1;
                }
                checkedCount++;
            }
            if (project != null && project.GetUsedProjectNames().Contains(name.Trim(), StringComparer.OrdinalIgnoreCase))
            {
                return -1;
            }
            return checkedCount;
        }

        /// <summary>
        /// Removes the temporary projects folder with everything left in it by earlier sessions.
        /// </summary>
        public void DeleteAllTempFolders()
        {
            string folder = Tempfolder;
            if (!Directory.Exists(folder))
            {
                return;
            }
            foreach (string dir in Directory.GetDirectories(folder))
            {
                try
                {
                    Directory.Delete(dir, true);
                }
                catch (Exception e)
                {
                    _logger.WarnException("Cannot delete temporary project folder " + dir, e);
                }
            }
        }

        public static ToolboxProject CreateNewTempProject(PortConfigDialogFactory portConfigDialogFactory, ICurrentContextService contextService,
            IBackupService backupService, IOwningWindow parent, INavigationController navigationController, Func<ISystemDefinition> getSystem,
            ISelectByDiscoveryController selectByDiscoveryController, IRtuLoader rtuLoader, IChangeListener<IProject> projectDirtyChangedListener,
            IProjectStateListener loadStateListener)
        {
            return CreateNewTempProject("", new NullChangeListener<object>(), portConfigDialogFactory, contextService, backupService, parent,
                navigationController, getSystem, selectByDiscoveryController, rtuLoader, projectDirtyChangedListener, loadStateListener);
        }

        /// <summary>
        /// Makes a new project in its own folder of the temporary projects folder, named with the
        /// prefix; null when it could not be made.
        /// </summary>
        public static ToolboxProject CreateNewTempProject(string prefix, IChangeListener<object> dictionaryChangedListener,
            PortConfigDialogFactory portConfigDialogFactory, ICurrentContextService contextService, IBackupService backupService,
            IOwningWindow parent, INavigationController navigationController, Func<ISystemDefinition> getSystem,
            ISelectByDiscoveryController selectByDiscoveryController, IRtuLoader rtuLoader, IChangeListener<IProject> projectDirtyChangedListener,
            IProjectStateListener loadStateListener)
        {
            try
            {
                string folder = Path.Combine(Tempfolder, prefix + NewProjectName);
                for (int i = 2; Directory.Exists(folder); i++)
                {
                    folder = Path.Combine(Tempfolder, prefix + NewProjectName + " " + i);
                }
                ToolboxProject project = CreateProject(folder, true, new NullReport(), dictionaryChangedListener, portConfigDialogFactory,
                    contextService, backupService, parent, navigationController, getSystem, selectByDiscoveryController, rtuLoader,
                    projectDirtyChangedListener, loadStateListener);
                project.ProjectDisplayName = NewProjectName;
                return project;
            }
            catch (Exception e)
            {
                Logger.ErrorException("Cannot create a temporary project.", e);
                return null;
            }
        }

        public static ToolboxProject CreateNewProject(string path, IReport report, IChangeListener<object> dictionaryChangedListener,
            PortConfigDialogFactory portConfigDialogFactory, ICurrentContextService contextService, IBackupService backupService,
            IOwningWindow parent, INavigationController navigationController, Func<ISystemDefinition> getSystem,
            ISelectByDiscoveryController selectByDiscoveryController, IRtuLoader rtuLoader, IChangeListener<IProject> projectDirtyChangedListener,
            IProjectStateListener loadStateListener)
        {
            return CreateProject(path, false, report, dictionaryChangedListener, portConfigDialogFactory, contextService, backupService, parent,
                navigationController, getSystem, selectByDiscoveryController, rtuLoader, projectDirtyChangedListener, loadStateListener);
        }

        /// <summary>
        /// Copies the default project into the folder, migrates its database to the current schema
        /// and loads it.
        /// </summary>
        private static ToolboxProject CreateProject(string folder, bool isTemp, IReport report, IChangeListener<object> dictionaryChangedListener,
            PortConfigDialogFactory portConfigDialogFactory, ICurrentContextService contextService, IBackupService backupService,
            IOwningWindow parent, INavigationController navigationController, Func<ISystemDefinition> getSystem,
            ISelectByDiscoveryController selectByDiscoveryController, IRtuLoader rtuLoader, IChangeListener<IProject> projectDirtyChangedListener,
            IProjectStateListener loadStateListener)
        {
            string projectFile = ToolboxApplication.Brand.ProjectFile;
            FileUtil.CopyDirectory(Defaultproject, folder);
            var migration = new DatabaseMigrationController(Path.Combine(folder, projectFile), Defaultproject, projectFile, report, Logger);
            if (migration.RequiresMigration())
            {
                migration.Migrate();
            }
            var project = new ToolboxProject(folder, isTemp, dictionaryChangedListener, portConfigDialogFactory, contextService, backupService,
                parent, navigationController, getSystem, selectByDiscoveryController, rtuLoader, projectDirtyChangedListener, loadStateListener,
                SharedQueue, new Clock(), Logger);
            project.Load();
            return project;
        }

        private sealed class BusyScope : IDisposable
        {
            private ProjectCollection _owner;

            public BusyScope(ProjectCollection owner)
            {
                _owner = owner;
            }

            public void Dispose()
            {
                if (_owner != null)
                {
                    lock (_owner._syncRoot)
                    {
                        _owner._busyCount--;
                    }
                    _owner = null;
                }
            }
        }
    }
}
