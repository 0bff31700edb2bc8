using System;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Moq;
using OutlookStyleControls;
using RtuAdmin.App;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Framework.ModelLayer;
using RtuAdmin.App.Framework.Security.RBAC;
using RtuAdmin.App.IsaGrafCs.Controllers;
using RtuAdmin.App.ProjectTree;
using RtuAdmin.App.Utilities;
using RtuAdmin.App.Views;
using Xunit;
using Zalnemex.ChallengeKeyGenerator;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.Tests
{
    /// <summary>
    /// The ISaGRAF commands after use, the RTU dialog's name check, the key generator's request on a
    /// folder without a manifest, and the icons of the group RTU list and the port list.
    /// </summary>
    [Collection("Console")]
    public class SecuringTests
    {
        private static readonly ILogger Logger = ZenmezoLogger.GetRootLogger("SecuringTests");

        // Build (like Open ISaGRAF and Build and Export) is disabled while it runs; the next menu
        // update offers it again while an RTU is loaded, and not without one.
        [Fact]
        public void BuildIsOfferedAgainAfterUseOnlyWhileAnRtuIsLoaded()
        {
            var builds = 0;
            var controller = new ISaGRAFAccessController(x => { }, () => builds++, () => { }, Logger);
            // An unsecured project's access control.
            var access = new Mock<IAccessControl> {DefaultValue = DefaultValue.Mock}.Object;

            controller.Update(false, true, access);
            Assert.False(controller.BuildCommand.CanExecute);

            controller.Update(true, true, access);
            controller.BuildCommand.Execute(null);
            Assert.False(controller.BuildCommand.CanExecute);
            controller.Update(true, true, access);
            Assert.True(controller.BuildCommand.CanExecute);
            controller.BuildCommand.Execute(null);
            Assert.Equal(2, builds);
        }

        // New RTU with its name cleared: OK shows "A name is required." and the dialog stays open.
        [Fact]
        public void RtuDialogWithAnEmptyNameShowsTheMessageAndStaysOpen()
        {
            string root = Path.Combine(Path.GetTempPath(), "rtuname-" + Guid.NewGuid().ToString("N"));
            ToolboxProject project = FeatureTests.OpenProject(FeatureTests.NewProjectFolder(root), FeatureTests.NewCommandQueue(Logger), Logger);
            Rtu rtu = project.Rtus.AddImportedRTU(project.DefaultGroupId, RtuTypes.Cp30, "Pump Station", 7, 174);
            string error = null;
            var openAfterOk = false;
            var result = DialogResult.None;
            Exception failure = null;
            var ui = new Thread(() =>
            {
                try
                {
                    using (var dialog = new RtuConfigDialog(rtu, project, true, null, null, null, null, null, project.Authentication, null, null, null, Logger))
                    using (var timer = new System.Windows.Forms.Timer {Interval = 200})
                    {
                        var ticks = 0;
                        timer.Tick += (s, e) =>
                        {
                            if (++ticks == 1)
                            {
                                Field<TextBox>(dialog, "_nameTextBox").Text = "";
                                Field<Button>(dialog, "okButton").PerformClick();
                                return;
                            }
                            timer.Stop();
                            openAfterOk = dialog.Visible;
                            error = Field<Label>(dialog, "_errorLabel").Text;
                            dialog.Close();
                        };
                        timer.Start();
                        result = dialog.ShowDialog();
                    }
                }
                catch (Exception e)
                {
                    failure = e;
                }
            }) {IsBackground = true};
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
            bool ended = ui.Join(TimeSpan.FromSeconds(60));
            project.Close();
            Directory.Delete(root, true);

            Assert.True(ended, "The dialog did not close.");
            Assert.True(failure == null, "Dialog failed: " + failure);
            Assert.True(openAfterOk);
            Assert.Equal("A name is required.", error);
            Assert.Equal(DialogResult.Cancel, result);
        }

        private static T Field<T>(object owner, string name)
        {
            for (Type type = owner.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo field = type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic);
                if (field != null)
                {
                    return (T) field.GetValue(owner);
                }
            }
            throw new MissingFieldException(owner.GetType().Name, name);
        }

        // Key generator `request` on a folder with a project database and no manifest: it says the
        // folder is not a project and asks again; the second folder gives the token.
        [Fact]
        public void RequestOnAFolderWithoutAManifestAsksAgain()
        {
            string withoutManifest = Path.Combine(Path.GetTempPath(), "nomanifest-" + Guid.NewGuid().ToString("N"));
            string project = Path.Combine(Path.GetTempPath(), "manifest-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(withoutManifest);
            Directory.CreateDirectory(project);
            File.WriteAllText(Path.Combine(withoutManifest, "tb3.mdb"), "");
            File.WriteAllText(Path.Combine(project, "tb3.mdb"), "");
            File.WriteAllText(Path.Combine(project, "Project.1.manifest"), "tb3.mdb 1234");
            Environment.SetEnvironmentVariable("CLIPBOARD_FILE", Path.Combine(project, "clipboard"));
            TextReader input = Console.In;
            TextWriter console = Console.Out;
            var output = new StringWriter();
            try
            {
                Console.SetIn(new StringReader(project + "\n"));
                Console.SetOut(output);
                // The run ends at showing the saved token, which Mono hands to no opener.
                Record.Exception(() => new GenerateResetTokenWorkflow(withoutManifest).Run());
            }
            finally
            {
                Console.SetIn(input);
                Console.SetOut(console);
                Environment.SetEnvironmentVariable("CLIPBOARD_FILE", null);
                Directory.Delete(withoutManifest, true);
                Directory.Delete(project, true);
            }

            string text = output.ToString();
            Assert.Contains("ERROR: That does not look like a valid project directory, try again.", text);
            Assert.Contains("The token is:", text);
        }

        // A group's RTU list: the rows of the group, with the status appended as the group view
        // does, show their icon in the first cell.
        [Fact]
        public void GroupRtuListShowsAnIconForEachRtu()
        {
            string root = Path.Combine(Path.GetTempPath(), "grouplist-" + Guid.NewGuid().ToString("N"));
            ToolboxProject project = FeatureTests.OpenProject(FeatureTests.NewProjectFolder(root), FeatureTests.NewCommandQueue(Logger), Logger);
            project.Rtus.AddImportedRTU(project.DefaultGroupId, RtuTypes.Cp30, "Pump Station", 7, 174);
            DataTable rtus = project.SelectRTUsForGroup(project.DefaultGroupId);
            project.Close();
            Directory.Delete(root, true);
            rtus.TableName = "RTUs";
            rtus.Columns.Add(new DataColumn("GroupName", typeof(string)) {DefaultValue = "Default"});
            foreach (DataRow row in rtus.Rows)
            {
                row["Image"] = row["Image"] + "." + (int) TreeNodeDataStatus.RTU;
            }

            using (var grid = new OutlookGrid())
            {
                grid.SkinOutlook();
                grid.BindData(new DataSet {Tables = {rtus}}, "RTUs");
                grid.GroupTemplate.Column = grid.Columns["GroupName"];
                grid.GroupColumn = grid.Columns["GroupName"].Index;
                grid.SortInGroupColumn = grid.Columns["RTUAddress"].Index;
                grid.Sort();
                Assert.IsType<Bitmap>(grid.Rows.Cast<OutlookGridRow>().Single(x => !x.IsGroupRow).Cells[0].Value);
            }
        }

        // The module dialog's port list: each port row shows the port's icon as a bitmap.
        [Fact]
        public void ModulePortListShowsThePortIcon()
        {
            using (var view = new DataGridView())
            {
                view.Columns.Add(new DataGridViewImageColumn {Name = "Image"});
                foreach (string name in new[] {"PortType", "PortNumber", "PortData", "CardSlotNumber", "PortNumberExt"})
                {
                    view.Columns.Add(name, name);
                }
                new PortListViewPresenter(view, null, null, null, null, Logger).AddPortsViewRow(2, "RS-232", Mock.Of<IPortData>());

                Assert.IsType<Bitmap>(view.Rows[0].Cells["Image"].Value);
            }
        }
    }
}
