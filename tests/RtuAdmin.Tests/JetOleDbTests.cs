extern alias app;
using System;
using System.Data;
using System.IO;
using System.Linq;
using app::System.Data.OleDb;
using Moq;
using RtuAdmin.App;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Framework.Context;
using RtuAdmin.App.Framework.Controllers;
using RtuAdmin.App.Framework.ModelLayer;
using RtuAdmin.App.Framework.Synchronisation;
using RtuAdmin.App.Framework.Threading;
using RtuAdmin.App.Framework.Views;
using RtuAdmin.App.Isagraf;
using RtuAdmin.App.IsaGrafCs;
using RtuAdmin.App.Utilities;
using RtuAdmin.App.Utilities.Backups;
using Xunit;
using Zalnemex.Utilities;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.Tests
{
    /// <summary>
    /// The project database as the program uses it off Windows: the shipped default project
    /// script made into a project file, loaded and saved through the program's own OLE DB code.
    /// </summary>
    public class JetOleDbTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "jetoledb-" + Guid.NewGuid().ToString("N"));
        private readonly ILogger _logger = ZenmezoLogger.GetRootLogger("JetOleDbTests");

        public JetOleDbTests()
        {
            Directory.CreateDirectory(_folder);
        }

        public void Dispose()
        {
            OleDbConnection.ReleaseObjectPool();
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void DefaultProjectScriptMakesTheDatabaseTheProjectAdaptersLoad()
        {
            string dbPath = MakeDefaultProject("Default Project");

            var dataSet = new DataSet("Project");
            using (var conn = new OleDbConnection(ConnectionString(dbPath)))
            {
                conn.Open();
                using (var adapters = new ProjectDatabaseAdapters(dataSet, conn))
                {
                    adapters.Load();
                }
            }

            var projectParams = dataSet.Tables["ProjectParam"].Rows.Cast<DataRow>().ToDictionary(x => (string) x["Name"], x => (string) x["Val"]);
            Assert.Equal("6.1.20", projectParams["SchemaVersion"]);
            Assert.True(projectParams.ContainsKey("Version"));
            Assert.Equal("None", dataSet.Tables["RTUGroup"].Rows.Cast<DataRow>().Single()["Name"]);
            DataRow cp30 = dataSet.Tables["ComponentClass"].Select("ComponentType = " + (int) RTUModuleType.CP30).Single();
            Assert.Equal("CP-30", cp30["Name"]);
            Assert.Contains("31", ((string) cp30["EthProtocolTypes"]).Split(','));
            Assert.True((bool) dataSet.Tables["PortClass"].Select("PortType = 1").Single()["Onboard"]);
            Assert.Single(dataSet.Tables["ProtocolClass"].Select("PreInstalled = 1"));
            Assert.Equal(0, dataSet.Tables["RTU"].Rows.Count);
        }

        [Fact]
        public void DefaultProjectAlreadyMadeIsLeftAsItIs()
        {
            string dbPath = MakeDefaultProject("Default Project");
            using (var session = DbUtil.GetConnection(dbPath))
            {
                session.DoCommand("DELETE FROM RTUGroup");
            }

            DefaultProjectDatabase.EnsureCreated(Path.Combine(_folder, "Default Project"), "tb3.mdb");

            Assert.Equal(0, DbUtil.GetRows("SELECT * FROM RTUGroup", dbPath).Count);
        }

        [Fact]
        public void NewRowSavedThroughPreparedAdapterTakesItsIdentityFromTheFile()
        {
            string dbPath = MakeDefaultProject("Default Project");
            var dataSet = new DataSet("Project");
            using (var conn = new OleDbConnection(ConnectionString(dbPath)))
            {
                conn.Open();
                using (var adapters = new ProjectDatabaseAdapters(dataSet, conn))
                {
                    adapters.Load();
                    DataTable groups = dataSet.Tables["RTUGroup"];
                    groups.Columns["GroupId"].AutoIncrement = true;
                    groups.Columns["GroupId"].AutoIncrementSeed = -1;
                    groups.Columns["GroupId"].AutoIncrementStep = -1;
                    DataRow row = groups.NewRow();
                    row["Name"] = "Field";
                    groups.Rows.Add(row);
                    Assert.Equal(-1, row["GroupId"]);

                    DbUtil.PrepareAdapterForSaving(adapters.DaGroup, conn);
                    adapters.DaGroup.RowUpdated += new DataAdapterUpdatesHandler(null, _logger).OnRowUpdateGroup;
                    adapters.DaGroup.Update(groups.Select("", "", DataViewRowState.Added));

                    int stored = (int) DbUtil.GetRows("SELECT GroupId FROM RTUGroup WHERE Name = 'Field'", conn)[0]["GroupId"];
                    Assert.Equal(stored, row["GroupId"]);
                    Assert.True(stored > 0);
                    Assert.Equal(DataRowState.Unchanged, row.RowState);
                }
            }
        }

        [Fact]
        public void ChangedAndDeletedRowsAreWrittenBack()
        {
            string dbPath = MakeDefaultProject("Default Project");
            var dataSet = new DataSet("Project");
            using (var conn = new OleDbConnection(ConnectionString(dbPath)))
            {
                conn.Open();
                using (var adapters = new ProjectDatabaseAdapters(dataSet, conn))
                {
                    adapters.Load();
                    DataTable projectParams = dataSet.Tables["ProjectParam"];
                    projectParams.Select("Name = 'LastBackupDateTimePrompt'").Single()["Val"] = "2026-12-13";
                    projectParams.Select("Name = 'Version'").Single().Delete();

                    DbUtil.PrepareAdapterForSaving(adapters.DaProjectParam, conn);
                    adapters.DaProjectParam.Update(projectParams.Select("", "", DataViewRowState.ModifiedCurrent));
                    adapters.UpdateDeleted(adapters.DaProjectParam, "ProjectParam");
                }
            }

            DataRowCollection rows = DbUtil.GetRows("SELECT Name, Val FROM ProjectParam", dbPath);
            Assert.Equal("2026-12-13", rows.Cast<DataRow>().Single(x => (string) x["Name"] == "LastBackupDateTimePrompt")["Val"]);
            Assert.DoesNotContain(rows.Cast<DataRow>(), x => (string) x["Name"] == "Version");
        }

        [Fact]
        public void ClassRowsOfTheDefaultProjectAreMergedIntoAnOlderProject()
        {
            string defaultDb = MakeDefaultProject("Default Project");
            string projectDb = MakeDefaultProject("Old Project");
            using (var session = DbUtil.GetConnection(projectDb))
            {
                session.DoCommand("DELETE FROM PortClass WHERE PortType = 18");
                session.DoCommand("UPDATE PortClass SET Name = 'Old name' WHERE PortType = 1");
            }

            DbUtil.UpdateTable(defaultDb, projectDb, "PortClass", "PortType");

            DataRowCollection rows = DbUtil.GetRows("SELECT PortType, Name FROM PortClass WHERE PortType IN (1, 18) ORDER BY PortType", projectDb);
            Assert.Equal(new object[] {1, "Ethernet", 18, "Option I2 - Dual Isolated Serial"},
                         rows.Cast<DataRow>().SelectMany(x => new[] {x["PortType"], x["Name"]}).ToArray());
        }

        [Fact]
        public void ColumnsAddedByMigrationExistOnceAndYesNoColumnsStartFalse()
        {
            string dbPath = MakeDefaultProject("Default Project");
            using (var conn = new OleDbConnection(ConnectionString(dbPath)))
            {
                DbUtil.AppendBooleanColumn(conn, "RTUGroup", "Hidden");
                DbUtil.AppendBooleanColumn(conn, "RTUGroup", "Hidden");
                DbUtil.ResizeCharColumn(conn, "RTUGroupParam", "Name", 40);

                Assert.True(DbUtil.TableExists(conn, "RTUGROUP"));
                Assert.False(DbUtil.TableExists(conn, "Security"));
                Assert.False((bool) DbUtil.GetRows("SELECT Hidden FROM RTUGroup", conn)[0]["Hidden"]);
            }
        }

        [Fact]
        public void MissingProjectDatabaseIsRefused()
        {
            string dbPath = Path.Combine(_folder, "No Project", "tb3.mdb");

            var e = Assert.Throws<OleDbException>(() => DbUtil.GetRows("SELECT * FROM RTU", dbPath));

            Assert.Contains("tb3.mdb", e.Message);
            Assert.False(File.Exists(dbPath));
        }

        // File > New > Project, New > RTU, Save, Open: a project made from the default project
        // keeps an added RTU through a save of its database and a fresh load of its folder.
        [Fact]
        public void NewProjectWithAnRtuSavedOpensWithTheRtu()
        {
            FileUtil.CopyDirectory(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Default Project"), Path.Combine(_folder, "Default Project"));
            string defaultProject = Path.GetDirectoryName(MakeDefaultProject("Default Project"));
            string projectFolder = Path.Combine(_folder, "Pumps");
            FileUtil.CopyDirectory(defaultProject, projectFolder);
            var queue = new CommandQueue(new SingleThreadDispatcher(_logger, "CommandQueue"), new NullChangeListener<ICommandQueue>(), _logger);

            ToolboxProject project = OpenProject(projectFolder, queue);
            project.Rtus.AddImportedRTU(project.DefaultGroupId, RtuTypes.Cp30, "Pump Station", 7, 174);
            project.Database.Save(project.DbPath);
            project.Close();

            ToolboxProject reopened = OpenProject(projectFolder, queue);
            DataRow rtu = reopened.SelectRTUs().Rows.Cast<DataRow>().Single();
            Assert.Equal("Pump Station", rtu["Name"]);
            Assert.Equal(7, Convert.ToInt32(rtu["RTUAddress"]));
            Assert.Equal("None", rtu["GroupName"]);
            reopened.Close();
        }

        // New > RTU puts the processor's modules and onboard ports in; saved, each new component
        // takes its key from the file and its ports go with it, so the project opens again.
        [Fact]
        public void NewRtuModulesSavedOpenWithTheirPorts()
        {
            FileUtil.CopyDirectory(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Default Project"), Path.Combine(_folder, "Default Project"));
            string defaultProject = Path.GetDirectoryName(MakeDefaultProject("Default Project"));
            string projectFolder = Path.Combine(_folder, "Pumps");
            FileUtil.CopyDirectory(defaultProject, projectFolder);
            var queue = new CommandQueue(new SingleThreadDispatcher(_logger, "CommandQueue"), new NullChangeListener<ICommandQueue>(), _logger);

            ToolboxProject project = OpenProject(projectFolder, queue);
            Rtu rtu = project.Rtus.AddImportedRTU(project.DefaultGroupId, RtuTypes.Cp30, "Pump Station", 7, 174);
            project.Modules.AddPreInstalledModules(RtuTypes.RTU, rtu.Id);
            project.Database.Save(project.DbPath);
            project.Close();

            ToolboxProject reopened = OpenProject(projectFolder, queue);
            DataRow cp = reopened.Database.TblComponent.Select("ComponentType = " + (int) RTUModuleType.cp30Cp).Single();
            Assert.True(Convert.ToInt32(cp["ComponentID"]) > 0);
            Assert.Equal(2, reopened.Database.TblPort.Select("ComponentID = " + cp["ComponentID"]).Length);
            reopened.Close();
        }

        // New > RTU, Save: the processor's ports, protocols and parameters name it by the key it
        // takes from the file, not by the temporary key it had before the save.
        [Fact]
        public void NewProcessorSavedGivesItsPortsItsKey()
        {
            string projectFolder = CopyOfDefaultProject();
            var queue = new CommandQueue(new SingleThreadDispatcher(_logger, "CommandQueue"), new NullChangeListener<ICommandQueue>(), _logger);
            ToolboxProject project = OpenProject(projectFolder, queue);
            Rtu rtu = project.Rtus.AddImportedRTU(project.DefaultGroupId, RtuTypes.Cp30, "Pump Station", 7, 174);
            project.Modules.AddPreInstalledModules(RtuTypes.RTU, rtu.Id);
            project.Protocols.AddDevice(rtu.Id, RtuProtocolType.DnpSlave, rtu.ProcessorId);
            rtu.SetIntParam("dnpHourArchive", 1, rtu.ProcessorId);
            project.Database.Save(project.DbPath);
            project.Close();

            DataRow cp = DbUtil.GetRows("SELECT ComponentID, ComponentType FROM Component", project.DbPath).Cast<DataRow>()
                               .Single(x => Convert.ToInt32(x["ComponentType"]) == (int) RTUModuleType.cp30Cp);
            DataRow[] ports = DbUtil.GetRows("SELECT ComponentID, ProcessorId FROM Port", project.DbPath).Cast<DataRow>()
                                    .Where(x => x["ComponentID"].Equals(cp["ComponentID"])).ToArray();
            Assert.NotEmpty(ports);
            Assert.All(ports, x => Assert.Equal(cp["ComponentID"], x["ProcessorId"]));
            Assert.DoesNotContain(DbUtil.GetRows("SELECT Name FROM PortParam", project.DbPath).Cast<DataRow>(), x => ((string) x["Name"]).Contains(".-"));
            Assert.All(DbUtil.GetRows("SELECT ProcessorId FROM Protocol", project.DbPath).Cast<DataRow>(), x => Assert.Equal(cp["ComponentID"], x["ProcessorId"]));
            Assert.Contains(DbUtil.GetRows("SELECT Name FROM RTUParam", project.DbPath).Cast<DataRow>(), x => (string) x["Name"] == "dnpHourArchive." + cp["ComponentID"]);
        }

        // File > Open, then Exit: a project just opened has no change to save.
        [Fact]
        public void ProjectJustOpenedHasNothingToSave()
        {
            var queue = new CommandQueue(new SingleThreadDispatcher(_logger, "CommandQueue"), new NullChangeListener<ICommandQueue>(), _logger);

            ToolboxProject project = OpenProject(CopyOfDefaultProject(), queue);

            Assert.False(project.IsDirty);
            project.Close();
        }

        // New > RTU: the row the project tree places the RTU by names the RTU's group.
        [Fact]
        public void RtuRowForTheTreeNamesItsGroup()
        {
            var queue = new CommandQueue(new SingleThreadDispatcher(_logger, "CommandQueue"), new NullChangeListener<ICommandQueue>(), _logger);
            ToolboxProject project = OpenProject(CopyOfDefaultProject(), queue);

            Rtu rtu = project.Rtus.AddImportedRTU(project.DefaultGroupId, RtuTypes.Cp30, "Pump Station", 7, 174);

            Assert.Equal("None", project.SelectRTU(rtu.Id)["GroupName"]);
            project.Close();
        }

        private string CopyOfDefaultProject()
        {
            FileUtil.CopyDirectory(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Default Project"), Path.Combine(_folder, "Default Project"));
            string defaultProject = Path.GetDirectoryName(MakeDefaultProject("Default Project"));
            string projectFolder = Path.Combine(_folder, "Pumps");
            FileUtil.CopyDirectory(defaultProject, projectFolder);
            return projectFolder;
        }

        private ToolboxProject OpenProject(string folder, ICommandQueue queue)
        {
            var project = new ToolboxProject(folder, false, new NullChangeListener<object>(), null, Mock.Of<ICurrentContextService>(),
                Mock.Of<IBackupService>(), Mock.Of<IOwningWindow>(), Mock.Of<INavigationController>(), () => null,
                Mock.Of<ISelectByDiscoveryController>(), Mock.Of<IRtuLoader>(), new NullChangeListener<IProject>(),
                new NullProjectStateListener(), queue, new Clock(), _logger);
            project.Load();
            return project;
        }

        /// <summary>
        /// The default project as the program makes it beside itself: the shipped script, copied
        /// to the output with the program, next to a folder of the same name.
        /// </summary>
        private string MakeDefaultProject(string name)
        {
            string folder = Path.Combine(_folder, name);
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Default Project.sql"), folder + ".sql");
            DefaultProjectDatabase.EnsureCreated(folder, "tb3.mdb");
            return Path.Combine(folder, "tb3.mdb");
        }

        private static string ConnectionString(string dbPath)
        {
            return "Provider=Microsoft.Jet.OLEDB.4.0; OLE DB Services=-4; Data Source=" + dbPath;
        }
    }
}
