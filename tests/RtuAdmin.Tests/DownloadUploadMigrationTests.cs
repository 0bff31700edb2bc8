using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using ICSharpCode.SharpZipLib.GZip;
using ICSharpCode.SharpZipLib.Semaphore;
using ICSharpCode.SharpZipLib.Tar;
using IxvoRio.NWorkflow;
using Moq;
using RtuAdmin.App;
using RtuAdmin.App.Download;
using RtuAdmin.App.Downloading;
using RtuAdmin.App.Downloading.Controllers;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Framework.Binding;
using RtuAdmin.App.Framework.DotNetInterop;
using RtuAdmin.App.Framework.Files;
using RtuAdmin.App.Framework.Presenters;
using RtuAdmin.App.Framework.ModelLayer.Models.Security;
using RtuAdmin.App.Framework.ModelLayer.Repositories.Security;
using RtuAdmin.App.Framework.Security.RBAC;
using RtuAdmin.App.Framework.Transactions;
using RtuAdmin.App.Framework.Workflows.Activities;
using RtuAdmin.App.Migration;
using RtuAdmin.App.Migration.Migrators;
using RtuAdmin.App.Uploading.ServiceReport;
using RtuAdmin.App.Uploading.ServiceReport.Presenters;
using RtuAdmin.App.Uploading.ServiceReport.Views;
using RtuAdmin.App.Uploading.ServiceReport.Workflow;
using RtuAdmin.App.Utilities;
using Xunit;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.Tests
{
    public class DownloadUploadMigrationTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "download-" + Guid.NewGuid().ToString("N"));
        private readonly ILogger _logger = ZenmezoLogger.GetRootLogger("Tests");

        public DownloadUploadMigrationTests()
        {
            Directory.CreateDirectory(_folder);
        }

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        // The correction reads its replacement scripts from the assembly of the strategy's type.
        // The product's scripts are not in the repository, so this subclass lets the correction
        // read test scripts embedded in the test assembly under the same resource names.
        private class CorrectionWithTestScripts : Fw2127UpTo2902CorrectionStrategy
        {
            public CorrectionWithTestScripts(ILogger logger) : base(new FirmwarePackageFilenameParser(), logger)
            {
            }
        }

        private static byte[] MakeTgz(IDictionary<string, string> entries)
        {
            using (var output = new MemoryStream())
            {
                using (var gzip = new GZipOutputStream(output) {IsStreamOwner = false})
                using (var tar = new TarOutputStream(gzip, Encoding.UTF8))
                {
                    foreach (var entry in entries)
                    {
                        var data = Encoding.ASCII.GetBytes(entry.Value);
                        var tarEntry = TarEntry.CreateTarEntry(entry.Key);
                        tarEntry.Size = data.Length;
                        tar.PutNextEntry(tarEntry);
                        tar.Write(data, 0, data.Length);
                        tar.CloseEntry();
                    }
                }
                return output.ToArray();
            }
        }

        private static Dictionary<string, string> ReadTgz(Stream tgz)
        {
            var entries = new Dictionary<string, string>();
            using (var gzip = new GZipInputStream(tgz))
            using (var tar = new TarInputStream(gzip, Encoding.UTF8))
            {
                TarEntry entry;
                while ((entry = tar.GetNextEntry()) != null)
                {
                    using (var content = new MemoryStream())
                    {
                        tar.CopyEntryContents(content);
                        entries.Add(entry.Name, Encoding.ASCII.GetString(content.ToArray()));
                    }
                }
            }
            return entries;
        }

        private static string TestScript(string name)
        {
            return "#!/bin/sh\n# test replacement for " + name + "\n";
        }

        [Theory]
        [InlineData("fw2130_1.tgz", 2130, 1)]
        [InlineData("FIRMWARE2901.TGZ", 2901, 0)]
        [InlineData("fw213_1.tgz", 0, 0)]
        [InlineData("fw2130_12.tgz", 0, 0)]
        [InlineData("update2130_1.tgz", 0, 0)]
        [InlineData("fw2130_1.tgz.bak", 0, 0)]
        public void FirmwarePackageName_GivesRevisionAndFileNumber_OrZeroWhenMalformed(string name, int revision, int fileNumber)
        {
            var descriptor = new FirmwarePackageFilenameParser().Parse(name);

            Assert.Equal(revision, descriptor.FwRevision);
            Assert.Equal(fileNumber, descriptor.FileNumber);
        }

        [Theory]
        [InlineData("fw2127_1.tgz", true)]
        [InlineData("fw2901_3.tgz", true)]
        [InlineData("fw2126_1.tgz", false)]
        [InlineData("fw2902_1.tgz", false)]
        [InlineData("fw2130.tgz", false)]
        [InlineData("fw2130_4.tgz", false)]
        public void FirmwareCorrection_HandlesRevisions2127UpTo2902WithFileNumbers1To3(string name, bool handled)
        {
            Assert.Equal(handled, new Fw2127UpTo2902CorrectionStrategy(new FirmwarePackageFilenameParser(), _logger).CanHandle(name));
        }

        [Fact]
        public void FirmwareCorrection_ReplacesTheInstallScriptsAndUpdaterOfFirstPackage()
        {
            var package = MakeTgz(new Dictionary<string, string>
            {
                {"./preinstall.sh", "old preinstall"},
                {"./postinstall.sh", "old postinstall"},
                {"./usr/kingfisher/sbin/update", "old update"},
                {"./usr/kingfisher/etc/firmware", "2130"}
            });

            var corrected = new CorrectionWithTestScripts(_logger).Correct("fw2130_1.tgz", package);

            var entries = ReadTgz(new MemoryStream(corrected));
            Assert.Equal(TestScript("preinstall1.sh"), entries["./preinstall.sh"]);
            Assert.Equal(TestScript("postinstall1.sh"), entries["./postinstall.sh"]);
            Assert.Equal(TestScript("update"), entries["./usr/kingfisher/sbin/update"]);
            Assert.Equal("2130", entries["./usr/kingfisher/etc/firmware"]);
            Assert.Equal(4, entries.Count);
        }

        [Fact]
        public void FirmwareCorrection_LeavesTheUpdaterOfLaterPackagesAlone()
        {
            var package = MakeTgz(new Dictionary<string, string>
            {
                {"./preinstall.sh", "old preinstall"},
                {"./postinstall.sh", "old postinstall"},
                {"./usr/kingfisher/sbin/update", "old update"}
            });

            var corrected = new CorrectionWithTestScripts(_logger).Correct("fw2130_3.tgz", package);

            var entries = ReadTgz(new MemoryStream(corrected));
            Assert.Equal(TestScript("preinstall2.sh"), entries["./preinstall.sh"]);
            Assert.Equal(TestScript("postinstall2.sh"), entries["./postinstall.sh"]);
            Assert.Equal("old update", entries["./usr/kingfisher/sbin/update"]);
        }

        private string ProjectFolder => Path.Combine(_folder, "Plant");

        // The packager builds its paths with backslashes; on Windows they are folders, elsewhere
        // one name in the test folder. Either way the test uses the same paths as the code.
        private string IsaGrafFolder => ProjectFolder + "\\download\\RTU1\\isagraf";

        private string IsaGrafPackage => IsaGrafFolder + "\\isagraf.tgz";

        private void WriteLogicFiles()
        {
            Directory.CreateDirectory(IsaGrafFolder);
            File.WriteAllText(IsaGrafPackage, "packed logic");
            File.WriteAllText(Path.Combine(IsaGrafFolder, "IS000001"), "code");
            File.WriteAllText(Path.Combine(IsaGrafFolder, "ID000001"), "data");
            File.WriteAllText(Path.Combine(IsaGrafFolder, "build.log"), "log");
        }

        [Fact]
        public void ConfigPackage_TakesTheLooseLogicFilesAndPacksThemIntoConfigTgz()
        {
            WriteLogicFiles();
            var files = new Dictionary<string, string>();

            Assert.True(DownloadPackager.GetISaGRAFConfigFiles(ProjectFolder, "RTU1", files, 1));

            Assert.Equal(new[] {"ID000001", "IS000001"}, files.Keys.Select(Path.GetFileName).OrderBy(n => n));
            Assert.False(File.Exists(IsaGrafPackage));

            // Staged as config.tgz lays out logic files, then packed beside the staging folder.
            var staging = Path.Combine(_folder, "config");
            var app = Path.Combine(staging, "usr", "v2000", "app");
            Directory.CreateDirectory(app);
            foreach (var file in files.Keys)
            {
                File.Copy(file, Path.Combine(app, Path.GetFileName(file)));
            }
            Assert.True(TarGzip.DoTarGZip(_folder, "config.tgz", staging));

            using (var tgz = File.OpenRead(Path.Combine(_folder, "config.tgz")))
            {
                var entries = ReadTgz(tgz);
                Assert.Equal(new[] {"./usr/v2000/app/ID000001", "./usr/v2000/app/IS000001"}, entries.Keys.OrderBy(n => n));
                Assert.Equal("code", entries["./usr/v2000/app/IS000001"]);
            }
        }

        [Fact]
        public void ConfigPackage_WithoutConfigTgzTakesTheIsaGrafPackageAsItIs()
        {
            WriteLogicFiles();
            var files = new Dictionary<string, string>();

            Assert.True(DownloadPackager.GetISaGRAFConfigFiles(ProjectFolder, "RTU1", files, 0));

            Assert.Equal(new[] {IsaGrafPackage}, files.Keys);
        }

        [Fact]
        public void ServiceReport_IsWrittenToTheNextFreeFileOfTheSelectedFolder()
        {
            var now = new DateTime(2026, 12, 13, 9, 45, 0);
            var clock = Mock.Of<IClock>(c => c.Now == now);
            var project = Mock.Of<IProject>(p => p.ProjectDisplayName == "Plant");
            var rtu = Mock.Of<IRtu>(r => r.Name == "Pump 7");
            var branding = Mock.Of<IToolboxBranding>(b => b.Cp30 == "CP-30" && b.ApplicationName == "RtuAdmin" && b.ApplicationVersion == "1.0");
            var environment = Mock.Of<IEnvironment>(e => e.UserName == "tester" && e.UserDomainName == "lab" && e.MachineName == "pc1" && e.OperatingSystem == "os");
            var reportFile = new ReportFile(new ServiceReportFileFactory(new SelectedFolder {Path = _folder},
                new ServiceReportFilenameGenerator(project, rtu, clock), _logger));
            var writer = new ServiceReportWriter(branding, reportFile, environment, clock, _logger);
            File.WriteAllText(Path.Combine(_folder, "Service Report.Plant.Pump 7.202612130945.0.sr1.txt"), "earlier report");
            var readReport = Mock.Of<ITransactionActivity<IFile>>(a => a.Value == new FileInMemory("uptime 5 days\nload 0.1\n", "report"));
            var listener = new Mock<IActivityListener<Outcome>>();
            var activity = new WriteReportToPcActivity(readReport, writer);

            activity.Begin(listener.Object);

            var text = File.ReadAllText(Path.Combine(_folder, "Service Report.Plant.Pump 7.202612130945.1.sr1.txt"));
            Assert.StartsWith("CP-30 Service Report\r\n", text);
            Assert.Contains("Generated by RtuAdmin", text);
            Assert.Contains("User:             tester", text);
            Assert.Contains("Firmware data:", text);
            Assert.EndsWith("\r\n\r\n\r\nuptime 5 days\r\nload 0.1\r\n", text);
            Assert.DoesNotContain("WARNING", text);
            Assert.Equal("earlier report", File.ReadAllText(Path.Combine(_folder, "Service Report.Plant.Pump 7.202612130945.0.sr1.txt")));
            listener.Verify(l => l.OnCompleted(activity));
            Assert.Equal(Outcome.Succeeded, activity.End());
        }

        [Fact]
        public void ServiceReport_WithNoReportTextSaysTheRtuGaveNone()
        {
            var now = new DateTime(2026, 12, 13, 9, 45, 0);
            var clock = Mock.Of<IClock>(c => c.Now == now);
            var reportFile = new ReportFile(new ServiceReportFileFactory(new SelectedFolder {Path = _folder},
                new ServiceReportFilenameGenerator(Mock.Of<IProject>(p => p.ProjectDisplayName == ""), Mock.Of<IRtu>(r => r.Name == ""), clock), _logger));
            var writer = new ServiceReportWriter(Mock.Of<IToolboxBranding>(), reportFile, Mock.Of<IEnvironment>(), clock, _logger);

            writer.Write(Outcome.Failed, new FileInMemory("", "report"), new FileInMemory("diag.sh: not found", "errors"), 127);

            var text = File.ReadAllText(Path.Combine(_folder, "Service Report._._.202612130945.0.sr1.txt"));
            Assert.Contains("Error message: diag.sh: not found", text);
            Assert.Contains("Exit code:     127", text);
            Assert.Contains("The RTU did not provide a report.", text);
            Assert.DoesNotContain("Firmware data:", text);
        }

        // The service report's completion dialog: its buttons follow their commands.
        [Fact]
        public void ServiceReport_CompletedDialogsButtonsFollowTheirCommands()
        {
            var viewReport = new DelegatingWinFormsCommand(x => { });
            var close = new DelegatingWinFormsCommand(x => { });
            var presenter = Mock.Of<IUploadServiceReportCompletedPresenter>(p => p.ViewReportCommand == viewReport && p.CloseCommand == close);
            using (var view = new UploadServiceReportCompletedView(presenter))
            {
                view.SetListeners(Mock.Of<IViewListener>());
                view.Show();

                viewReport.CanExecute = false;

                Assert.False(FeatureTests.Descendants(view).OfType<Button>().Single(x => x.Text == "View Report").Enabled);
                Assert.True(FeatureTests.Descendants(view).OfType<Button>().Single(x => x.Text == "OK").Enabled);
            }
        }

        private static IAccessControl AccessControl(bool secured, bool mayDownload)
        {
            var user = Mock.Of<IUserModel>(u => u.HasPermission(It.IsAny<PermissionID[]>()) == mayDownload);
            return Mock.Of<IAccessControl>(a => a.ProjectIsSecured == secured && a.CurrentUser == user &&
                                                 a.Broadcaster == Mock.Of<IStateBroadcaster<IAccessControl>>());
        }

        private static DownloadAccessController DownloadAccess()
        {
            Action<object> none = x => { };
            return new DownloadAccessController(none, none, none, none, none, ZenmezoLogger.GetRootLogger("Tests"));
        }

        // The menus hand the controller the project, RTU and access state each time they update.
        [Fact]
        public void DownloadCommands_NeedTheRtuAndTheDownloadPermissionOfASecuredProject()
        {
            var access = DownloadAccess();

            access.Update(true, true, false, false, AccessControl(true, false));
            Assert.False(access.DownloadConfigurationCommand.CanExecute);
            Assert.False(access.DownloadConfigLogicAndProjectCommand.CanExecute);
            Assert.False(access.DownloadFirmwareCommand.CanExecute);

            access.Update(true, false, false, false, AccessControl(true, true));
            Assert.False(access.DownloadLogicCommand.CanExecute);
            Assert.True(access.DownloadFirmwareCommand.CanExecute);

            access.Update(true, true, false, false, AccessControl(false, false));
            Assert.True(access.DownloadConfigurationCommand.CanExecute);
            Assert.True(access.DownloadLogicCommand.CanExecute);
            Assert.True(access.DownloadConfigAndLogicCommand.CanExecute);
            Assert.True(access.DownloadConfigLogicAndProjectCommand.CanExecute);
        }

        [Fact]
        public void DownloadFirmware_IsOfferedWithNoProjectOpen()
        {
            var access = DownloadAccess();

            access.Update(false, false, false, false, AccessControl(true, false));

            Assert.True(access.DownloadFirmwareCommand.CanExecute);
            Assert.False(access.DownloadConfigurationCommand.CanExecute);
        }

        // Open project: a project file of an older schema is migrated before it is loaded.
        [Fact]
        public void ProjectOfAnOlderSchemaRequiresMigration()
        {
            string folder = Path.Combine(_folder, "Old Project");
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Default Project.sql"), folder + ".sql");
            DefaultProjectDatabase.EnsureCreated(folder, "tb3.mdb");
            string dbPath = Path.Combine(folder, "tb3.mdb");
            var migration = new DatabaseMigrationController(dbPath, folder, "tb3.mdb", new NullReport(), _logger);

            Assert.False(migration.RequiresMigration());
            using (var session = DbUtil.GetConnection(dbPath))
            {
                session.DoCommand("UPDATE ProjectParam SET Val = '6.1.10' WHERE Name = 'SchemaVersion'");
            }
            Assert.True(migration.RequiresMigration());
        }

        // A project older than 0.2.10 has neither EthProtocolTypes nor the protocols' Categories:
        // the option card step fills the first and leaves the second to the 0.2.20 step.
        [Fact]
        public void ProjectWithoutProtocolCategories_MigratesItsOptionCards()
        {
            string folder = Path.Combine(_folder, "Old Project");
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Default Project.sql"), folder + ".sql");
            DefaultProjectDatabase.EnsureCreated(folder, "tb3.mdb");
            string dbPath = Path.Combine(folder, "tb3.mdb");
            using (var session = DbUtil.GetConnection(dbPath))
            {
                session.DoCommand("ALTER TABLE ComponentClass DROP COLUMN EthProtocolTypes");
                session.DoCommand("ALTER TABLE ProtocolClass DROP COLUMN Categories");
            }

            using (var conn = new MigratingProjectConnection(dbPath, _logger))
            {
                conn.Open();
                new Migrator000210OptionCardsAndProtocols(_logger).Migrate(new SchemaVersion(0, 2, 0), conn);

                Assert.Equal("1,8,10,11,12,16", DbUtil.GetRows("SELECT EthProtocolTypes FROM ComponentClass WHERE Name = 'CP-30'", conn.OleDbConnection)[0][0]);
            }
        }

        [Fact]
        public void Dnp3BoParameters_MoveTheNormalMappingToTripWhenTripIsAControlAction()
        {
            // Class, static and event variations, normal mapping, control actions 0x10 (trip),
            // data type: the old six-field form without trip and close mappings.
            var values = new[] {"1", "2", "0", "3:4:2", "16", "1"};

            var migrated = new Dnp3BoTripCloseMappingMigrator().Migrate(values, "BO");

            Assert.Equal("1,2,0,-1:-1:-1,16,1,3:4:2,-1:-1:-1", migrated);
        }

        [Fact]
        public void Dnp3BoParameters_KeepTheMappingsOfOtherPointTypes()
        {
            var values = new[] {"1", "2", "0", "3:4:2", "16", "1"};

            Assert.Equal("1,2,0,3:4:2,16,1", new Dnp3BoTripCloseMappingMigrator().Migrate(values, "BI"));
        }
    }
}
