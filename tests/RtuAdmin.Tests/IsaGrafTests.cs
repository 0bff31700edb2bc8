using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Forms;
using RtuAdmin.App;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Framework.Security;
using RtuAdmin.App.Framework.Synchronisation;
using RtuAdmin.App.Framework.Threading;
using RtuAdmin.App.Framework.Workflows;
using RtuAdmin.App.Isagraf;
using RtuAdmin.App.IsaGrafCs;
using RtuAdmin.App.Utilities;
using RtuAdmin.Dictionary;
using RtuAdmin.Dictionary.DNP3;
using Xunit;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.Tests
{
    public class IsaGrafTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "isagraf-" + Guid.NewGuid().ToString("N"));
        private readonly ILogger _logger = ZenmezoLogger.GetRootLogger("Tests");
        private readonly CommandQueue _queue;

        public IsaGrafTests()
        {
            Directory.CreateDirectory(_folder);
            // The project command queue, as ProjectCollection builds it.
            _queue = new CommandQueue(new SingleThreadDispatcher(_logger, "IsaGrafTests"), new NullChangeListener<ICommandQueue>(), _logger);
        }

        public void Dispose()
        {
            _queue.Close();
            Directory.Delete(_folder, true);
        }

        // IsaGrafSystem reads the project folder from its project by reflection.
        internal class TestProject
        {
            public string ProjectPath { get; set; }
        }

        internal class TestWhitelist : IFileSecurityWhitelist
        {
            public IReentrantScope GetWhitelistScope(params string[] paths)
            {
                return new ReentrantScopeProxy();
            }
        }

        private class LoadStateListener : IListener<LoadState>
        {
            public readonly List<LoadState> States = new List<LoadState>();

            public void OnChange(LoadState state)
            {
                lock (States)
                {
                    States.Add(state);
                }
            }
        }

        private IsaGrafSystem MakeIsaGrafSystem()
        {
            return new IsaGrafSystem(new TestProject {ProjectPath = _folder}, "RTU1", "RTU1", "ISaGRAF_Project", new TestWhitelist());
        }

        // Makes the workbench database from the template project the program ships
        // ("Default ISaGRAF\ISaGRAF_Project.sql"), as the program makes its template, at the path
        // the data set builds (with backslashes, which off Windows name folders too), then runs the
        // test's own statements on it.
        internal static void MakeProjectDatabase(string dbPath, params string[] statements)
        {
            var folder = Path.GetDirectoryName(dbPath.Replace('\\', Path.DirectorySeparatorChar));
            Directory.CreateDirectory(folder);
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Default ISaGRAF", "ISaGRAF_Project.sql"), folder + ".sql");
            DefaultProjectDatabase.EnsureDatabase(folder, "PrjLibrary.mdb");
            using (var session = DbUtil.GetConnection(dbPath))
            {
                foreach (var statement in statements)
                {
                    session.DoCommand(statement);
                }
            }
        }

        // Loads a project's ISaGRAF data set as the program does: begun on the project's command thread.
        internal static void LoadOnCommandThread(ToolboxProject project, IIsaGrafDataSet dataSet)
        {
            IQueuedOperation load = null;
            project.Invoke(() => load = ((IsaGrafDataSet) dataSet).Load(new NullCompletedListener<IIsaGrafDataSet>(), "Load")).Wait();
            load.Wait();
        }

        private IsaGrafDataSet Load(IsaGrafSystem isaSys, LoadStateListener listener)
        {
            var dataSet = new IsaGrafDataSet(new TestWhitelist(), new NullRtuLoader(), _queue, listener, _logger);
            dataSet.IsaSystem = isaSys;
            dataSet.Load(new NullCompletedListener<IIsaGrafDataSet>(), "Load test project").Wait();
            return dataSet;
        }

        [Fact]
        public void Crc32_OfTheStandardCheckString_IsCbf43926()
        {
            Assert.Equal(0xCBF43926u, new Crc32().ComputeChecksum(Encoding.ASCII.GetBytes("123456789")));
        }

        [Fact]
        public void Dnp3StaticVariations_DependOnPointKindAndDataType()
        {
            var factory = new Dnp3AvailableStaticVariationsFactory();

            Assert.Equal(new[] {1, 2, 3, 4}, factory.Create("AI", DataType.IOPointD));
            Assert.Equal(new[] {5}, factory.Create("AI", DataType.IOPointR));
            Assert.Equal(new[] {1, 2, 5, 6}, factory.Create("BC", DataType.IOPointD));
        }

        [Fact]
        public void DataSet_LoadedFromTheProjectDatabase_ReadsSymbolsAndDevices()
        {
            var isaSys = MakeIsaGrafSystem();
            MakeProjectDatabase(isaSys.DBConnectionPath,
                "INSERT INTO [Symbols] ([RefSymbols], [Name], [RefVarInstance], [RefResourcePOU], [RefScope], [RefDefType], [RefGroup], [Order]) VALUES (7, 'PUMP_RUN', 1, 1, 1, 1, 1, 1)");
            var listener = new LoadStateListener();

            var dataSet = Load(isaSys, listener);

            Assert.Equal(LoadState.Loaded, dataSet.LoadState);
            Assert.Equal(7, (int) dataSet.Symbols.Find("Name", "PUMP_RUN")["RefSymbols"]);
            var analogIn = dataSet.IsaDevices.Get(IsaGrafDevices.CP30RTU, IoType.AnalogueInput);
            Assert.Equal(1, analogIn.RefDevice);
            Assert.Equal(56, analogIn.RefDefNum);
            Assert.Equal(3, analogIn.Group);
            // The General and IEC groups already exist, so the freshly loaded set has nothing to save.
            Assert.Equal(1, dataSet.Groups.GeneralGroup);
            Assert.False(dataSet.IsDirty());
        }

        // File > New > RTU copies the template project and opens it; the program takes a loaded
        // project only with resource number 2, names it after the RTU's folder, and the new RTU's
        // groups are saved under the keys the database gives them.
        [Fact]
        public void TemplateProject_OpensAsResource2AndKeepsTheNewRtusChangesOnSave()
        {
            var isaSys = MakeIsaGrafSystem();
            MakeProjectDatabase(isaSys.DBConnectionPath);
            var dataSet = Load(isaSys, new LoadStateListener());
            dataSet.ProjectName = isaSys.ISaGRAF_Project;
            dataSet.AddToProjectHistory("Created by {0}", "test");
            int added = dataSet.Groups.Add("Pump Variables");

            dataSet.Save();
            var reloaded = Load(isaSys, new LoadStateListener());

            Assert.Equal(2, dataSet.ResourceNumber);
            Assert.Equal("ISaGRAF_Project", reloaded.ProjectName);
            Assert.Equal(7, reloaded.Groups.DnpGroup);
            Assert.Equal(added, (int) reloaded.Groups.Find("SingleTextLine", "Pump Variables")["RefGroup"]);
        }

        [Fact]
        public void DataSet_WithoutItsProjectDatabase_EndsLoadFailedAndReportsIt()
        {
            var isaSys = MakeIsaGrafSystem();
            var listener = new LoadStateListener();
            var loadedEvents = 0;

            var dataSet = new IsaGrafDataSet(new TestWhitelist(), new NullRtuLoader(), _queue, listener, _logger);
            dataSet.LoadedEvent += (sender, e) => loadedEvents++;
            dataSet.IsaSystem = isaSys;
            dataSet.Load(new NullCompletedListener<IIsaGrafDataSet>(), "Load missing project").Wait();

            Assert.Equal(LoadState.LoadFailed, dataSet.LoadState);
            Assert.Equal(1, loadedEvents);
        }

        [Fact]
        public void InstallationDirectory_WithNoProductPathSet_IsNull()
        {
            var productPath = Environment.GetEnvironmentVariable("VMPRODUCTPATH");
            Environment.SetEnvironmentVariable("VMPRODUCTPATH", null);
            try
            {
                Assert.Null(IsaGrafPropi.GetIsaGrafInstallationDirectory());
            }
            finally
            {
                Environment.SetEnvironmentVariable("VMPRODUCTPATH", productPath);
            }
        }

        private class BusyForm : Form
        {
            public bool UiIsBusy { get; set; }
        }

        // The build marks the main window busy; one that throws, here with no project folder and
        // no workbench, gives it back.
        [Fact]
        public void PreDownload_ThatThrows_LeavesTheUiNotBusy()
        {
            var form = new BusyForm();
            IsaGrafPropi.RootForm = form;
            try
            {
                var resultStr = "";
                Assert.ThrowsAny<Exception>(() => IsaGrafPropi.PreDownload(2, Path.Combine(_folder, "download"), MakeIsaGrafSystem(), ref resultStr, new NullRtuLoader()));
                Assert.False(form.UiIsBusy);
            }
            finally
            {
                IsaGrafPropi.RootForm = null;
                form.Dispose();
            }
        }
    }
}
