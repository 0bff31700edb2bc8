using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using RtuAdmin.App;
using RtuAdmin.App.Framework.Security;
using Xunit;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.Tests
{
    // The start ends with Application.Exit, which closes every open form: it runs alone.
    [CollectionDefinition("Start", DisableParallelization = true)]
    public class StartCollection
    {
    }

    [Collection("Start")]
    public class StartTests
    {
        private static readonly TimeSpan StartTimeout = TimeSpan.FromSeconds(120);
        private Thread _ui;
        private Exception _failure;

        // Start as the README runs it (RtuAdmin.exe -t): single-copy guard, options, WPF host and
        // the real main window with its presenter and the temporary project of the load. The window
        // is shown with no message box in front of it, and closing it ends Run.
        [Fact]
        public void StartShowsTheMainWindowWithoutAMessageBoxAndEndsWhenItCloses()
        {
            MainForm form = Start("-t");

            // Whatever the load and Shown queued (the ISaGRAF notice, the start-up project) has had
            // its turn once this runs behind it on the UI thread.
            Thread.Sleep(1000);
            var shownForms = (string[]) form.Invoke(new Func<string[]>(OpenFormNames));
            Assert.Equal(new[] {"MainForm"}, shownForms);

            Close(form);
        }

        // RtuAdmin.exe -t <project folder>: the saved project opens, and Tools > Connection is offered
        // for it as for a project opened from the File menu.
        [Fact]
        public void AProjectFolderGivenAtStartOpensWithItsConnectionOffered()
        {
            string root = Path.Combine(Path.GetTempPath(), "start-" + Guid.NewGuid().ToString("N"));
            string folder = FeatureTests.NewProjectFolder(root);
            ILogger logger = ZenmezoLogger.GetRootLogger("StartTests");
            new ProjectManifestFactory(logger).Create(folder, FeatureTests.NewCommandQueue(logger).SynchronizingObject).BuildAndWrite();
            MainForm form = Start("-t", folder);

            var deadline = DateTime.UtcNow + StartTimeout;
            while (form.Presenter.CurrentProject == null && DateTime.UtcNow < deadline)
            {
                Thread.Sleep(200);
            }
            Thread.Sleep(1000);
            Assert.Equal(Path.GetFullPath(folder), form.Presenter.CurrentProject?.ProjectPath);
            Assert.True((bool) form.Invoke(new Func<bool>(() => ((ToolStripMenuItem) form.MainMenuStrip.Items["toolsMenuItem"]).DropDownItems["connectionMenuItem"].Enabled)),
                "Tools > Connection is greyed.");

            Close(form);
            Directory.Delete(root, true);
        }

        // Start as the README runs it, with these arguments; returns the main window once shown.
        private MainForm Start(params string[] args)
        {
            _ui = new Thread(() =>
            {
                try
                {
                    RtuAdminProgram.Run(args);
                }
                catch (Exception e)
                {
                    _failure = e;
                }
            }) {IsBackground = true};
            _ui.SetApartmentState(ApartmentState.STA);
            _ui.Start();

            MainForm form = null;
            var visible = false;
            var deadline = DateTime.UtcNow + StartTimeout;
            while (!visible && _ui.IsAlive && DateTime.UtcNow < deadline)
            {
                Thread.Sleep(200);
                form = form ?? OpenForms().OfType<MainForm>().FirstOrDefault();
                if (form != null && form.IsHandleCreated)
                {
                    visible = (bool) form.Invoke(new Func<bool>(() => form.Visible));
                }
            }
            Assert.True(_failure == null, "Start failed: " + _failure);
            Assert.True(visible, "No main window shown; open forms: " + string.Join(", ", OpenFormNames()));
            return form;
        }

        private void Close(MainForm form)
        {
            form.BeginInvoke(new Action(form.Close));
            Assert.True(_ui.Join(StartTimeout), "Run did not end after the main window closed.");
            Assert.True(_failure == null, "Run failed: " + _failure);
            Assert.True(form.IsDisposed);
        }

        private static Form[] OpenForms()
        {
            try
            {
                return Application.OpenForms.Cast<Form>().ToArray();
            }
            catch (InvalidOperationException)
            {
                // The list changed on the UI thread while it was read here; the next poll reads it again.
                return new Form[0];
            }
        }

        private static string[] OpenFormNames()
        {
            return OpenForms().Select(x => x.GetType().Name).ToArray();
        }
    }
}
