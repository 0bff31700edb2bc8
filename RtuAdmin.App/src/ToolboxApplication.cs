/*
 * Starts and shuts down the desktop application and exposes process-wide settings read by other
 * code. The static constructor fixes the branding and version strings. Run then guards against a
 * second instance, parses command-line switches into static state, clears old data folders, builds
 * the main form and WPF resources, and runs the message loop. Static properties such as ReadOnly,
 * ProjectPath and ShowDnpArchive depend on Run having set Parser and RootForm. Run's finally block
 * reverses the startup steps and broadcasts the inactive lifecycle state.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Zalnemex.Utilities.Logging;
using RtuAdmin.App.Context;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Framework.Binding;
using RtuAdmin.App.Framework.Context;
using RtuAdmin.App.Utilities;
using WpfApplication = System.Windows.Application;

namespace RtuAdmin.App
{
    internal class ToolboxApplication : ILifecycleScope
    {
        public static readonly ToolboxBranding Brand;
        public static bool DisplayVersion = true;

        public static readonly string PROGRAMNAME;

        public static readonly string PROGRAMNAMEVERSION;
        public static readonly string PROGRAMVERSION;
        private static readonly string PROGRAMVERSIONDEV;

        public static MainForm RootForm;
        private static CommandLineParser Parser;
        private static bool _showDev;
        private static WpfApplication _wpfApplication;
        private static bool BackingIsaGrafInstalled;
        private static bool SimulateMaintenanceMode;

        private readonly ILogger _logger;

        private bool _isActive;
        private IChangedBroadcaster<ILifecycleScope> _lifecycleBroadcaster;

        static ToolboxApplication()
        {
            Brand = new ToolboxBranding(ZenmezoLogger.GetRootLogger("RtuAdmin.Static"));
            // PROGRAMVERSION uses the file version, while the displayed name and version pair uses
            // the product version, so the two can differ.
            var assemblyInfo = FileVersionInfo.GetVersionInfo(typeof(ToolboxApplication).Assembly.Location);
            PROGRAMNAME = Brand.ApplicationName;
            PROGRAMVERSION = assemblyInfo.FileVersion;
            PROGRAMVERSIONDEV = assemblyInfo.ProductVersion;
            PROGRAMNAMEVERSION = PROGRAMNAME + " " + PROGRAMVERSIONDEV;
        }

        /// <summary>
        /// Both calls must come before any window is created, as SetCompatibleTextRenderingDefault
        /// throws once one exists, so this object must be built before any form.
        /// </summary>
        public ToolboxApplication(ILogger logger)
        {
            _logger = logger;
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
        }

        public static bool IsaGrafInstalled
        {
            // The -m switch makes this report false even when installed, which also makes ReadOnly
            // true.
            get => BackingIsaGrafInstalled && !SimulateMaintenanceMode;
            set => BackingIsaGrafInstalled = value;
        }

        public static string ProjectPath
        {
            get
            {
                string path = null;

                if (Parser != null)
                {
                    path = Parser.Name;
                }

                return path;
            }
        }

        /// <summary>
        /// Dereferences RootForm, so it is only usable after Run has created the main form.
        /// </summary>
        public static bool ReadOnly => !IsaGrafInstalled || RootForm.UiIsBusy;

        public static bool ShowDeveloper
        {
            get => _showDev;
            set => _showDev = value;
        }

        public static bool ShowDnpArchive => Parser != null && Parser.Has('t');

        public static bool NotifyUserIfNoIsagraf { get; private set; }

        /// <summary>
        /// Broadcasts only when the value actually changes; Run creates the broadcaster before the
        /// first assignment.
        /// </summary>
        public bool IsActive
        {
            get => _isActive;
            private set
            {
                if (_isActive != value)
                {
                    _isActive = value;
                    _lifecycleBroadcaster.OnChange(this);
                }
            }
        }

        /// <summary>
        /// Queues the delegate onto the main form's UI thread and returns without waiting for it to
        /// run.
        /// </summary>
        public static void DoInvoke(Delegate d) => RootForm.BeginInvoke(d);

        public static void DoInvoke(Delegate d, object[] args) => RootForm.BeginInvoke(d, args);

        [STAThread]
        public void Run(string[] args)
        {
            using (var processMutex = new Mutex(false, "05459A41-87BB-4835-8615-0ADC4A63DDD9"))
            {
                // Two checks: the named mutex must be obtained within three seconds, and no other
                // process may share this process's name.
                if (!processMutex.WaitOne(TimeSpan.FromSeconds(3), false) || AnotherAppProcessRunning())
                {
                    MessageBox.Show("Application already started!", "Already Running.", MessageBoxButtons.OK,
                        MessageBoxIcon.Hand);
                    return;
                }

                _lifecycleBroadcaster = new StateBroadcaster<ILifecycleScope>(new ChangeBroadcaster<ILifecycleScope>());

                IsActive = true;
                // Switches used below: -m simulates maintenance mode, -d shows developer items, -t
                // selects test mode and -c supplies a clock offset value.
                Parser = new CommandLineParser(args, "c", "dtm");

                SimulateMaintenanceMode = Parser.Has('m');
                _showDev = Parser.Has('d');
                var testMode = Parser.Has('t');
                NotifyUserIfNoIsagraf = !testMode;

                var clock = new Clock();
                var clockParam = Parser.Value('c');
                if (!string.IsNullOrWhiteSpace(clockParam))
                {
                    // For example, a value of "01:30:00" parses to a 1 hour 30 minute offset for
                    // the clock.
                    TimeSpan offset = TimeSpan.Parse(clockParam);
                    clock.SetOffset(offset);
                }

                CleanupAppData();

                var selectionMgr = new SelectedContextManager(new ChangeBroadcaster<SelectedContextChangedEvent>(),
                    _logger,
                    new IContextRelationship[]
                    {
                        new PortModel_RtuModel_None_Relationship(),
                        new PortModel_PortPassThruModel_None_Relationships(),
                        new PortPassThruModel_RtuModel_PortModel_Relationship(),
                        new RtuModel_LegacyRtu_PortModel_Relationship(),
                        new RtuModel_None_PortPassThruModel_Relationship()
                    });

                RootForm = new MainForm(testMode, selectionMgr, _lifecycleBroadcaster, clock);
                Brand.DefaultApplicationVersion = PROGRAMNAMEVERSION;
                // The form is shared through IsaGrafPropi's static field as well as RootForm.
                RtuAdmin.App.IsaGrafCs.IsaGrafPropi.RootForm = RootForm;
                LoadWpfResources();

                try
                {
                    // The idle handler is attached only for the life of the message loop and
                    // removed in finally.
                    Application.Idle += RootForm.ApplicationIdle;

                    Application.Run(RootForm);
                }
                catch (Exception ex)
                {
                    _logger.ErrorException("Application un-handled exception.", ex);
                    MessageBox.Show(
                        "The application has encountered an unexpected error which has caused it to shut down. If the problem persists try reinstalling the application. If that is not successful contact support.",
                        "Application error", MessageBoxButtons.OK,
                        MessageBoxIcon.Hand);
                }
                finally
                {
                    Application.Idle -= RootForm.ApplicationIdle;

                    IsActive = false;
                    // The WPF application uses explicit shutdown mode, so it ends only through
                    // this call.
                    _wpfApplication.Shutdown();

                    // Reached only after WaitOne succeeded, so this thread owns the mutex it
                    // releases.
                    processMutex.ReleaseMutex();

                    Application.Exit();
                }
            }
        }

        private bool AnotherAppProcessRunning()
        {
            var currentProcess = Process.GetCurrentProcess();
            string procName = currentProcess.ProcessName;
            var processes = Process.GetProcesses();
            // The current process is counted too, so more than one match means another copy is
            // running.
            int processCount = processes.Count(x => x.ProcessName.Equals(procName, StringComparison.InvariantCulture));

            return processCount > 1;
        }

        /// <summary>
        /// Deletes subfolders of the unversioned data folder whose names contain Beta or Alpha
        /// (case-sensitive), keeping the one that equals the current versioned folder. Any failure
        /// is logged and startup continues, though the failure ends the loop early.
        /// </summary>
        private void CleanupAppData()
        {
            try
            {
                var folders = new ApplicationFolders();
                var folderInfo = folders.UnversionedProductDataFolder;
                var directories = folderInfo.GetDirectories();
                foreach (var directory in directories)
                {
                    if (directory.Name.Contains("Beta") || directory.Name.Contains("Alpha"))
                    {
                        if (!directory.FullName.Equals(folders.VersionedProductDataFolder, 
                            StringComparison.InvariantCultureIgnoreCase))
                        {
                            directory.Delete(true);
                        }
                    }
                }
                
            }
            catch (Exception ex)
            {
                var logger = ZenmezoLogger.GetRootLogger("Static.Boot");
                logger.ErrorException("Exception while cleaning up application data folder.", ex);
            }
        }

        /// <summary>
        /// Creates a WPF Application in this Windows Forms process so Application.Current exists,
        /// then merges the shared style dictionary into its resources for WPF content to use.
        /// </summary>
        private static void LoadWpfResources()
        {
            _wpfApplication = new WpfApplication { ShutdownMode = System.Windows.ShutdownMode.OnExplicitShutdown };
            var dictionary = new System.Windows.ResourceDictionary();
            dictionary.Source = new Uri("pack://application:,,,/Zalnemex.Styles;component/Styles/Styles.xaml");

            WpfApplication.Current.Resources.MergedDictionaries.Add(dictionary);
        }
    }
}
