using System;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using RtuAdmin.App;
using Xunit;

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

        // Start as the README runs it (RtuAdmin.exe -t): single-copy guard, options, WPF host and
        // the real main window with its presenter and the temporary project of the load. The window
        // is shown with no message box in front of it, and closing it ends Run.
        [Fact]
        public void StartShowsTheMainWindowWithoutAMessageBoxAndEndsWhenItCloses()
        {
            Exception failure = null;
            var ui = new Thread(() =>
            {
                try
                {
                    RtuAdminProgram.Run(new[] {"-t"});
                }
                catch (Exception e)
                {
                    failure = e;
                }
            }) {IsBackground = true};
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();

            MainForm form = null;
            var visible = false;
            var deadline = DateTime.UtcNow + StartTimeout;
            while (!visible && ui.IsAlive && DateTime.UtcNow < deadline)
            {
                Thread.Sleep(200);
                form = form ?? OpenForms().OfType<MainForm>().FirstOrDefault();
                if (form != null && form.IsHandleCreated)
                {
                    visible = (bool) form.Invoke(new Func<bool>(() => form.Visible));
                }
            }
            Assert.True(failure == null, "Start failed: " + failure);
            Assert.True(visible, "No main window shown; open forms: " + string.Join(", ", OpenFormNames()));

            // Whatever the load and Shown queued (the ISaGRAF notice, the start-up project) has had
            // its turn once this runs behind it on the UI thread.
            Thread.Sleep(1000);
            var shownForms = (string[]) form.Invoke(new Func<string[]>(OpenFormNames));
            Assert.Equal(new[] {"MainForm"}, shownForms);

            form.BeginInvoke(new Action(form.Close));
            Assert.True(ui.Join(StartTimeout), "Run did not end after the main window closed.");
            Assert.True(failure == null, "Run failed: " + failure);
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
