using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Moq;
using RtuAdmin.App;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Framework.Binding;
using RtuAdmin.App.Framework.Context;
using RtuAdmin.App.Framework.DataLayer.AccessDb.Entities;
using RtuAdmin.App.Framework.DataLayer.AccessDb.Repositories;
using RtuAdmin.App.Framework.LegacyInterop;
using RtuAdmin.App.Framework.ModelLayer;
using RtuAdmin.App.Framework.Security;
using RtuAdmin.App.Framework.Subscriptions;
using RtuAdmin.App.Framework.Synchronisation;
using RtuAdmin.App.Utilities;
using RtuAdmin.App.Utilities.Backups;
using RtuAdmin.App.Isagraf;
using RtuAdmin.App.Framework.Views;
using RtuAdmin.App.Framework.Controllers;
using RtuAdmin.App.ProjectTree;
using RtuAdmin.App.Ports;
using Xunit;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.Tests
{
    /// <summary>
    /// The main window running on its own UI thread as the program runs it (test mode, not in
    /// maintenance mode), for the File menu's jobs through its presenter.
    /// </summary>
    public sealed class RunningMainWindow : IDisposable
    {
        private static readonly Type Application = typeof(MainForm).Assembly.GetType("RtuAdmin.App.ToolboxApplication");
        private readonly Thread _ui;
        private readonly object _previousRootForm;
        private readonly object _previousIsaGrafInstalled;

        public RunningMainWindow()
        {
            _previousRootForm = Application.GetField("RootForm").GetValue(null);
            _previousIsaGrafInstalled = Application.GetProperty("IsaGrafInstalled").GetValue(null);
            var shown = new ManualResetEvent(false);
            _ui = new Thread(() =>
            {
                Thread.CurrentThread.Name = "MainUI";
                System.Windows.Forms.Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
                System.Windows.Forms.Application.ThreadException += (sender, e) => Errors.Add(e.Exception);
                // The program's own selection service, as the start builds it (a mock gives no selection).
                var selection = new SelectedContextManager(new ChangeBroadcaster<SelectedContextChangedEvent>(), ZenmezoLogger.GetRootLogger("SavingTests"));
                Form = new MainForm(true, selection, new ChangeBroadcaster<ILifecycleScope>(), new Clock());
                Application.GetField("RootForm").SetValue(null, Form);
                Application.GetProperty("IsaGrafInstalled").SetValue(null, true);
                Form.Shown += (sender, e) => shown.Set();
                System.Windows.Forms.Application.Run(Form);
            }) {IsBackground = true};
            _ui.SetApartmentState(ApartmentState.STA);
            _ui.Start();
            Assert.True(shown.WaitOne(TimeSpan.FromSeconds(120)), "The main window was not shown.");
            Root = Path.Combine(Path.GetTempPath(), "saving-" + Guid.NewGuid().ToString("N"));
        }

        public MainForm Form { get; private set; }

        public List<Exception> Errors { get; } = new List<Exception>();

        public string Root { get; }

        /// <summary>
        /// Runs the action on the command thread, behind what is queued before it.
        /// </summary>
        public void OnCommandThread(Action action)
        {
            Form.Presenter.CommandEnqueue(action, CommandQueuePriority.Normal).Wait();
        }

        /// <summary>
        /// File > Open of a copy of the default project in a new folder of the given name, with its
        /// manifest as a saved project has it.
        /// </summary>
        public ToolboxProject OpenNewProject(string name)
        {
            string folder = FeatureTests.NewProjectFolder(Path.Combine(Root, name));
            new ProjectManifestFactory(ZenmezoLogger.GetRootLogger("SavingTests"))
                .Create(folder, Form.Presenter.Projects.CommandQueue.SynchronizingObject).BuildAndWrite();
            Form.Presenter.OpenProject(folder);
            OnCommandThread(() => { });
            return Form.Presenter.Projects.Single(x => x.ProjectPath == Path.GetFullPath(folder));
        }

        /// <summary>
        /// The next file dialog of the window gets the path in its file-name box and Save, or Cancel
        /// when the path is null.
        /// </summary>
        public void AnswerFileDialog(string path)
        {
            AnswerModal(() => System.Windows.Forms.Application.OpenForms.Cast<Form>().FirstOrDefault(x => x.Modal), controls =>
            {
                if (path != null)
                {
                    controls.OfType<ComboBox>().First(x => x.DropDownStyle == ComboBoxStyle.DropDown).Text = path;
                }
                controls.OfType<Button>().First(x => x.Text.Replace("&", "") == (path == null ? "Cancel" : "Save")).PerformClick();
            });
        }

        /// <summary>
        /// The next modal form of the type gets the texts in its text boxes, in order, and a click on
        /// the button of that text (a log-on, a new name).
        /// </summary>
        public void AnswerForm<T>(string button, params string[] texts) where T : Form
        {
            AnswerModal(() => System.Windows.Forms.Application.OpenForms.OfType<T>().FirstOrDefault(x => x.Modal), controls =>
            {
                TextBox[] boxes = controls.OfType<TextBox>().ToArray();
                for (var i = 0; i < texts.Length; i++)
                {
                    boxes[i].Text = texts[i];
                }
                controls.OfType<Button>().First(x => x.Text == button).PerformClick();
            });
        }

        /// <summary>
        /// Once the window's timer finds the dialog, the answer gets the dialog's controls.
        /// </summary>
        private void AnswerModal(Func<Form> find, Action<List<Control>> answer)
        {
            Form.BeginInvoke(new Action(() =>
            {
                var timer = new System.Windows.Forms.Timer {Interval = 100};
                timer.Tick += (sender, e) =>
                {
                    Form dialog = find();
                    if (dialog == null)
                    {
                        return;
                    }
                    timer.Dispose();
                    answer(Descendants(dialog).ToList());
                };
                timer.Start();
            }));
        }

        public static int Rows(string table, string dbPath)
        {
            return DbUtil.GetRows("SELECT * FROM " + table, dbPath).Count;
        }

        public void Dispose()
        {
            Form.BeginInvoke(new Action(() => System.Windows.Forms.Application.ExitThread()));
            _ui.Join(TimeSpan.FromSeconds(60));
            Application.GetField("RootForm").SetValue(null, _previousRootForm);
            Application.GetProperty("IsaGrafInstalled").SetValue(null, _previousIsaGrafInstalled);
            try
            {
                Directory.Delete(Root, true);
            }
            catch (IOException)
            {
            }
        }

        private static IEnumerable<Control> Descendants(Control control)
        {
            return control.Controls.Cast<Control>().SelectMany(x => new[] {x}.Concat(Descendants(x)));
        }
    }

    /// <summary>
    /// Saving keeps the user's work: File > Close/Exit, Save As, a cancelled or refused Save As, the
    /// status and the tree after Save, Recent Projects, and a cut RTU's entities.
    /// </summary>
    [Collection("Start")]
    public class SavingTests : IClassFixture<RunningMainWindow>
    {
        private readonly RunningMainWindow _window;

        public SavingTests(RunningMainWindow window)
        {
            _window = window;
        }

        private App.Presenters.MainFormPresenter Presenter => _window.Form.Presenter;

        private static void AddGroup(ToolboxProject project, string name)
        {
            DataRow row = project.Database.TblGroup.NewRow();
            row["Name"] = name;
            project.Database.TblGroup.Rows.Add(row);
        }

        // Close/Exit with changes > Yes: AskToSaveAndCloseProject closes the project as soon as
        // SaveProject returns on the command thread, so the changes must be on disk by then.
        [Fact]
        public void SaveProjectOnTheCommandThreadHasTheChangesOnDiskWhenItReturns()
        {
            ToolboxProject project = _window.OpenNewProject("Close");
            int groups = 0;
            _window.OnCommandThread(() =>
            {
                AddGroup(project, "Wells");
                Presenter.SaveProject(project);
                groups = RunningMainWindow.Rows("RTUGroup", project.DbPath);
            });

            Assert.Equal(2, groups);
            Assert.NotEqual(SavingState.Saving, project.SavingState);
        }

        // Save As of a saved project: the copy holds the unsaved changes, and the project stays on
        // its own folder beside the copy, which is opened.
        [Fact]
        public void SaveAsOfASavedProjectCopiesItsChangesAndLeavesItOnItsFolder()
        {
            ToolboxProject project = _window.OpenNewProject("Copy");
            string folder = project.ProjectPath;
            string copy = Path.Combine(_window.Root, "Copy", "Copied");
            _window.OnCommandThread(() => AddGroup(project, "Wells"));

            _window.AnswerFileDialog(copy);
            Presenter.SaveAsProject();
            _window.OnCommandThread(() => { });

            Assert.Equal(2, RunningMainWindow.Rows("RTUGroup", Path.Combine(copy, "tb3.mdb")));
            Assert.Equal(folder, project.ProjectPath);
            Assert.Contains(Presenter.Projects, x => x.ProjectPath == copy);
        }

        // A project whose name is not its folder's is saved through Save As: Cancel there keeps its
        // node (and with it the changes) and leaves the save Cancelled.
        [Fact]
        public void CancelledSaveAsKeepsTheProjectsNode()
        {
            ToolboxProject project = _window.OpenNewProject("Cancel");
            project.ProjectDisplayName = "Renamed";
            // The folder of the new name is taken, so the name can't simply move the folder.
            Directory.CreateDirectory(Path.Combine(_window.Root, "Cancel", "Renamed"));
            File.WriteAllText(Path.Combine(_window.Root, "Cancel", "Renamed", "taken.txt"), "");

            _window.AnswerFileDialog(null);
            Presenter.SaveProject(project);
            _window.OnCommandThread(() => { });

            Assert.Equal(SavingState.Cancelled, project.SavingState);
            Assert.NotNull(_window.Form.Invoke(new Func<object>(() => Presenter.ProjectTreeView.GetProjectNode(project))));
        }

        // Save As of a new project into a folder that can't be written: the project stays where it
        // was, the window leaves its busy state, and a later save does not wait for good.
        [Fact]
        public void RefusedSaveAsOfANewProjectLeavesItUsable()
        {
            MainForm form = _window.Form;
            var project = new ToolboxProject(FeatureTests.NewProjectFolder(Path.Combine(_window.Root, "Refused")), true,
                new NullChangeListener<object>(), null, Mock.Of<ICurrentContextService>(), Mock.Of<IBackupService>(), form,
                Mock.Of<INavigationController>(), () => null, Mock.Of<ISelectByDiscoveryController>(), form, form, form,
                Presenter.Projects.CommandQueue, new Clock(), ZenmezoLogger.GetRootLogger("SavingTests"));
            project.Load();
            Presenter.OpenProject(project);
            string file = Path.Combine(_window.Root, "file");
            Directory.CreateDirectory(_window.Root);
            File.WriteAllText(file, "");

            _window.AnswerFileDialog(Path.Combine(file, "Project"));
            Presenter.SaveProject(project);
            _window.OnCommandThread(() => { });

            Assert.True(project.IsTemp);
            Assert.True(Directory.Exists(project.ProjectPath));
            Assert.False(Presenter.UiIsBusy);
            Assert.Equal(SavingState.Cancelled, project.SavingState);
        }

        // Save As of a saved project into the folder of an open project is refused, as for a new
        // project: nothing there is overwritten and that project is not opened twice.
        [Fact]
        public void SaveAsOfASavedProjectIntoAnOpenProjectsFolderIsRefused()
        {
            ToolboxProject open = _window.OpenNewProject("Taken");
            ToolboxProject project = _window.OpenNewProject("Overwrite");
            _window.OnCommandThread(() => AddGroup(project, "Wells"));

            _window.AnswerFileDialog(open.ProjectPath);
            Presenter.SaveAsProject();
            _window.OnCommandThread(() => { });

            Assert.Equal(1, RunningMainWindow.Rows("RTUGroup", open.DbPath));
            Assert.Single(Presenter.Projects, x => x.ProjectPath == open.ProjectPath);
            Assert.Equal(SavingState.Cancelled, project.SavingState);
        }

        // File > Save of a project with no ISaGRAF changes ends the status bar's progress.
        [Fact]
        public void SaveEndsTheStatusBarsProgress()
        {
            ToolboxProject project = _window.OpenNewProject("Status");

            Presenter.SaveProject(project);
            _window.OnCommandThread(() => { });

            Assert.False((bool) typeof(MainForm).GetField("_showProgress", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(_window.Form));
        }

        // New > Group, File > Save, then Rename of that group renames its row.
        [Fact]
        public void GroupAddedBeforeASaveCanBeRenamed()
        {
            ToolboxProject project = _window.OpenNewProject("Group");
            _window.Form.Invoke(new Action(() => Presenter.ProjectTreeView.GetProjectNode(project).AddGroup()));
            Presenter.SaveProject(project);
            _window.OnCommandThread(() => { });

            _window.AnswerForm<RenameForm>("OK", "Wells");
            _window.Form.Invoke(new Action(() =>
                Presenter.ProjectTreeView.GetProjectNode(project).Nodes.OfType<GroupTreeNode>().Single(x => x.Text == "New Group").Rename()));

            Assert.Single(project.Database.TblGroup.Select("Name = 'Wells'"));
        }

        // An RTU added since the last save (with its ISaGRAF project, as the feature tests make one),
        // then File > Save: its ISaGRAF data set, which Export > To Email and Build read, is found
        // under the key the save gave its processor. (The mail itself asks in a message box whether
        // to save, since loading the data set marks the project changed.)
        [Fact]
        public void RtuAddedBeforeASaveKeepsItsIsaGrafDataSet()
        {
            ToolboxProject project = _window.OpenNewProject("Mail");
            Rtu rtu = null;
            _window.OnCommandThread(() =>
            {
                rtu = project.Rtus.AddImportedRTU(project.DefaultGroupId, RtuTypes.Cp30, "Pump Station", 7, 174);
                project.Modules.AddPreInstalledModules(RtuTypes.RTU, rtu.Id);
                rtu.IsaGraf.Setup(true);
                string dbPath = rtu.IsaGraf.GetIsaSystem(rtu.ProcessorId).DBConnectionPath;
                IsaGrafTests.MakeProjectDatabase(dbPath);
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Default ISaGRAF", "ISaGRAF_Project", "NetworkConf.xtc"),
                    Path.Combine(Path.GetDirectoryName(dbPath.Replace('\\', Path.DirectorySeparatorChar)), "NetworkConf.xtc"));
            });
            IsaGrafTests.LoadOnCommandThread(project, rtu.CurrentIsaDataSet);
            Presenter.SaveProject(project);
            _window.OnCommandThread(() => { });

            Assert.True(rtu.ProcessorId > 0, "The save gave the processor no key.");
            Assert.NotNull(rtu.CurrentIsaDataSet);
        }

        // File > Close asks whether to save exactly when a Save would write something: not after an
        // open or a save (a project with an RTU and its ISaGRAF project), but after a group rename
        // and after a port edit.
        [Fact]
        public void CloseAsksToSaveOnlyWhenASaveWouldWriteSomething()
        {
            ToolboxProject project = _window.OpenNewProject("Asked");
            _window.OnCommandThread(() =>
            {
                Rtu rtu = project.Rtus.AddImportedRTU(project.DefaultGroupId, RtuTypes.Cp30, "Pump Station", 7, 174);
                project.Modules.AddPreInstalledModules(RtuTypes.RTU, rtu.Id);
                rtu.IsaGraf.Setup(true);
                string dbPath = rtu.IsaGraf.GetIsaSystem(rtu.ProcessorId).DBConnectionPath;
                IsaGrafTests.MakeProjectDatabase(dbPath);
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Default ISaGRAF", "ISaGRAF_Project", "NetworkConf.xtc"),
                    Path.Combine(Path.GetDirectoryName(dbPath.Replace('\\', Path.DirectorySeparatorChar)), "NetworkConf.xtc"));
            });
            Presenter.SaveProject(project);
            _window.OnCommandThread(() => { });
            Assert.False(project.IsDirty);
            Presenter.AskToSaveAndCloseProject(project).Wait();
            Presenter.OpenProject(project.ProjectPath);
            _window.OnCommandThread(() => { });
            ToolboxProject opened = Presenter.Projects.Single(x => x.ProjectPath == project.ProjectPath);
            Assert.False(opened.IsDirty);

            _window.AnswerForm<RenameForm>("OK", "Wells");
            _window.Form.Invoke(new Action(() => Presenter.ProjectTreeView.GetProjectNode(opened).Nodes.OfType<GroupTreeNode>().First().Rename()));
            Assert.True(opened.IsDirty);
            Presenter.SaveProject(opened);
            _window.OnCommandThread(() => { });
            Assert.False(opened.IsDirty);

            _window.OnCommandThread(() =>
            {
                var rtu = (Rtu) opened.Rtus.GetAll().Single();
                List<IPortData> ports = PortCollection.GetPortData(rtu, rtu.ProcessorId);
                IPortData ethernet = ports.First(x => x.PortConfig is PortConfigEthernet);
                ((PortConfigEthernet) ethernet.PortConfig).IPAddress = "10.20.30.40";
                opened.Ports.UpdateModulePorts(ethernet.ComponentId, ports, rtu.ProcessorId);
            });
            Assert.True(opened.IsDirty);
        }

        // File > Close of the current project while another is open: an open project becomes the
        // current one, with its title.
        [Fact]
        public void ClosingTheCurrentProjectMakesAnotherCurrent()
        {
            _window.OpenNewProject("Other");
            ToolboxProject project = _window.OpenNewProject("Current");

            Presenter.AskToSaveAndCloseProject(project).Wait();
            string title = (string) _window.Form.Invoke(new Func<string>(() => _window.Form.Text));

            ToolboxProject current = Presenter.CurrentProject;
            Assert.True(current != null && Presenter.Projects.Contains(current), "No open project is the current one.");
            Assert.StartsWith(current.ProjectDisplayName + current.VersionText, title);
        }

        // File > Recent Projects lists a project opened while the program runs.
        [Fact]
        public void AnOpenedProjectIsInRecentProjectsAtOnce()
        {
            ToolboxProject project = _window.OpenNewProject("Recent");
            var menu = (ToolStripMenuItem) typeof(MainForm).GetField("recentProjectsMenuItem", BindingFlags.Instance | BindingFlags.NonPublic)
                .GetValue(_window.Form);

            var names = (string[]) _window.Form.Invoke(new Func<string[]>(() => menu.DropDownItems.Cast<ToolStripItem>().Select(x => x.Name).ToArray()));

            Assert.Equal(project.ProjectPath, names.First());
        }

        // After a cut RTU's rows are gone from the tables, reloading its protocol entity deletes it
        // and reads nothing more from the removed row.
        [Fact]
        public void ReloadOfAnEntityWhoseRowIsRemovedDeletesItWithoutReadingTheRow()
        {
            var table = new DataTable("Protocol");
            table.Columns.Add("ProtocolID", typeof(int));
            table.Columns.Add("RTUID", typeof(int));
            table.Columns.Add("ProtocolType", typeof(int));
            table.Columns.Add("ProcessorId", typeof(int));
            DataRow row = table.Rows.Add(7, 0, (int) RtuProtocolType.DnpSlave, 1);
            table.AcceptChanges();
            var repositories = new Mock<IEntityRepositories> {DefaultValue = DefaultValue.Mock};
            var entity = new ProtocolEntity(new Mock<ISubscriptionService> {DefaultValue = DefaultValue.Mock}.Object, repositories.Object,
                new EntityToken(), ZenmezoLogger.GetRootLogger("SavingTests"));
            entity.LoadFrom(row);
            row.Delete();
            table.AcceptChanges();

            entity.Reload();

            Mock.Get(repositories.Object.Protocols).Verify(x => x.Delete(entity));
        }

        // File > Save of a project whose RTU's ISaGRAF data set can't be saved (its ISaGRAF project
        // lacks NetworkConf.xtc): the save ends failed, with the data set no longer saving.
        [Fact]
        public void SaveWhoseIsaGrafDataSetCantBeSavedEndsFailed()
        {
            ToolboxProject project = _window.OpenNewProject("Unsaved");
            Rtu rtu = null;
            _window.OnCommandThread(() =>
            {
                rtu = project.Rtus.AddImportedRTU(project.DefaultGroupId, RtuTypes.Cp30, "Pump Station", 7, 174);
                project.Modules.AddPreInstalledModules(RtuTypes.RTU, rtu.Id);
                rtu.IsaGraf.Setup(true);
                IsaGrafTests.MakeProjectDatabase(rtu.IsaGraf.GetIsaSystem(rtu.ProcessorId).DBConnectionPath);
            });
            IsaGrafTests.LoadOnCommandThread(project, rtu.CurrentIsaDataSet);

            Presenter.SaveProject(project);
            _window.OnCommandThread(() => { });

            Assert.False(rtu.IsaGraf.IsSaving);
            Assert.Equal("Saving failed", typeof(MainForm).GetField("_statusStr", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(_window.Form));
        }
    }
}
