using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ICSharpCode.SharpZipLib.Zip;
using Moq;
using RtuAdmin.App;
using RtuAdmin.App.Commands;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Framework.Views;
using RtuAdmin.App.ProjectTree;
using RtuAdmin.App.Utilities;
using Xunit;
using Zalnemex.Utilities;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.Tests
{
    public class ShellTests
    {
        // Edit > Rename (and a group's or the project's name): OK is only offered for a usable name.
        [Fact]
        public void RenameRefusesAnEmptyOrDuplicateNameAndAcceptsANewOrTheCurrentOne()
        {
            using (var form = new RenameForm("Pump Station", 64, new[] {"Reservoir", "Intake"}))
            {
                form.NewName = "";
                Assert.False(form.NameIsValid);
                form.NewName = "   ";
                Assert.False(form.NameIsValid);
                form.NewName = "reservoir";
                Assert.False(form.NameIsValid);
                form.NewName = "Outfall";
                Assert.True(form.NameIsValid);
                form.NewName = "pump station";
                Assert.True(form.NameIsValid);
            }
        }

        // File > Recent projects: newest first, each folder once, at most ten. (Writes the test
        // user's settings file.)
        [Fact]
        public void RecentProjectsListNewestFirstWithoutDuplicates()
        {
            string root = "/projects-" + Guid.NewGuid().ToString("N") + "/p";
            var start = new DateTime(2024, 1, 1, 12, 0, 0);
            for (int i = 0; i < 12; i++)
            {
                TBSettings.AddRecentProject(root + i, start.AddMinutes(i));
            }
            TBSettings.AddRecentProject((root + "5").ToUpperInvariant(), start.AddHours(1));

            var recent = TBSettings.GetRecentProjects();

            Assert.Equal(10, recent.Count);
            Assert.Equal((root + "5").ToUpperInvariant(), recent.Keys.First());
            Assert.Equal(start.AddHours(1), recent.Values.First());
            Assert.Equal(1, recent.Keys.Count(x => string.Equals(x, root + "5", StringComparison.OrdinalIgnoreCase)));
            Assert.Equal(root + "11", recent.Keys.ElementAt(1));
            Assert.DoesNotContain(root + "1", recent.Keys);
        }

        // Tools > Connection, TCP/IP: OK on an address the IP address check refuses keeps the dialog
        // open with the check's message; a good address closes it and is remembered.
        [Fact]
        public void ConnectionDialogRefusesABadAddressWithTheChecksMessage()
        {
            var settings = new Mock<IConnectionSettings>().SetupAllProperties().Object;
            using (var dialog = new ConnectionSetupForm(settings, Mock.Of<IToolboxBranding>(), Mock.Of<ISelectByDiscoveryController>(), new NLogLogger("ShellTests")))
            {
                dialog.ConnectionType = ConnectionSetupType.Tcp;
                dialog.IpAddress = "127.0.0.300";
                dialog.Show();
                Button ok = FeatureTests.Descendants(dialog).OfType<Button>().Single(x => x.Text == "OK");
                ok.PerformClick();

                Assert.NotEqual(DialogResult.OK, dialog.DialogResult);
                Assert.Contains(FeatureTests.Descendants(dialog).OfType<Label>(), x => x.Text.StartsWith("Unable to use this IP address"));
                dialog.IpAddress = "127.0.0.1";
                ok.PerformClick();
                dialog.Close();
                Assert.Equal(DialogResult.OK, dialog.DialogResult);
                Assert.Equal("127.0.0.1", settings.PreviousRtuIpAddress);
            }
        }

        // Project settings (connection type, modem, ...) are rows of a parameter table: booleans
        // are stored both as True/False and as 1/0, and writing a name again updates its row.
        [Fact]
        public void ParameterTableReadsBothBooleanFormsAndUpdatesInPlace()
        {
            var table = new DataTable();
            table.Columns.Add("ID", typeof(int));
            table.Columns.Add("Name", typeof(string));
            table.Columns.Add("Val", typeof(string));

            DBParams.Set(table, "alwaysusekf", 0, true.ToString());
            DBParams.Set(table, "HasTx.5", 3, "0");
            DBParams.Set(table, "connect_bps", 0, "9600");
            DBParams.Set(table, "connect_bps", 0, "19200");

            Assert.True(DBParams.GetBool(table, "alwaysusekf", 0, false));
            Assert.False(DBParams.GetBool(table, "HasTx.5", 3, true));
            Assert.True(DBParams.GetBool(table, "HasTx.5", 4, true));
            Assert.Equal(19200, DBParams.GetInt(table, "connect_bps", 0, 57600));
            Assert.Equal(3, table.Rows.Count);
            Assert.Null(DBParams.Get(table, "connect_com", 0));
            Assert.Equal("COM1", DBParams.Get(table, "connect_com", 0, "COM1"));
        }

        // The rules UpdateMenus applies to the menus and toolbar.
        [Fact]
        public void MenusForAnRtuNodeOfAWritableProject()
        {
            var states = MainForm.GetMenuStates(NavTreeNodeType.RTU, true, true, false, false, true, true);

            Assert.True(states.NewModule);
            Assert.True(states.NewVariable);
            Assert.True(states.CopyCut);
            Assert.True(states.Delete);
            Assert.True(states.Rename);
            Assert.True(states.RtuComms);
            Assert.False(states.NewGroup);
            Assert.False(states.Paste);
        }

        [Fact]
        public void MenusOfAReadOnlyProjectCreateAndChangeNothing()
        {
            foreach (NavTreeNodeType node in new[] {NavTreeNodeType.Project, NavTreeNodeType.Group, NavTreeNodeType.RTU})
            {
                var states = MainForm.GetMenuStates(node, true, true, true, false, true, true);

                Assert.False(states.NewGroup);
                Assert.False(states.NewRtu);
                Assert.False(states.NewModule);
                Assert.False(states.Paste);
                Assert.False(states.Delete);
                Assert.False(states.Rename);
                Assert.True(states.Close);
                Assert.True(states.Properties);
            }
        }

        [Fact]
        public void MenusWithoutAProjectOfferNoProjectWork()
        {
            var states = MainForm.GetMenuStates(NavTreeNodeType.Root, false, false, false, false, false, false);

            Assert.False(states.NewRtu);
            Assert.False(states.Close);
            Assert.False(states.Export);
            Assert.False(states.RtuComms);
        }

        [Fact]
        public void RtuCommsWaitForTheRunningExchange()
        {
            var states = MainForm.GetMenuStates(NavTreeNodeType.RTU, true, true, false, true, false, true);

            Assert.False(states.RtuComms);
            Assert.True(states.RtuTools);
        }

        // File > Export > Log Files: once a file is chosen, the log folder with its sub-folders is
        // zipped into it on the UI dispatcher, leaving out .bak files.
        [Fact]
        public void LogFilesExportZipsTheLogFolderWithoutBakFiles()
        {
            var logger = new NLogLogger("ShellTests");
            var dispatcher = new Mock<IDispatcher>();
            dispatcher.Setup(x => x.Invoke(It.IsAny<Action>())).Callback<Action>(action => action());
            var view = new Mock<IMainView>();
            view.Setup(x => x.Dispatcher).Returns(dispatcher.Object);
            new ProjectCollection(view.Object, Mock.Of<ICurrentProjectService>(), logger);

            string folder = Path.Combine(Path.GetTempPath(), "logs-" + Guid.NewGuid().ToString("N"));
            string destination = folder + ".app.logs";
            Directory.CreateDirectory(Path.Combine(folder, "old"));
            File.WriteAllText(Path.Combine(folder, "RtuAdmin.log"), "started");
            File.WriteAllText(Path.Combine(folder, "old", "RtuAdmin.1.log"), "earlier");
            File.WriteAllText(Path.Combine(folder, "RtuAdmin.log.bak"), "backup");
            try
            {
                new CompressToFileCommand(logger).Execute(new[] {folder, destination});

                using (var zip = new ZipFile(destination))
                {
                    var names = zip.Cast<ZipEntry>().Select(x => x.Name).ToList();
                    Assert.Contains("RtuAdmin.log", names);
                    Assert.Contains("old/RtuAdmin.1.log", names);
                    Assert.DoesNotContain(names, x => x.EndsWith(".bak"));
                }
            }
            finally
            {
                Directory.Delete(folder, true);
                File.Delete(destination);
            }
        }
    }
}
