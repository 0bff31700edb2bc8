using System;
using System.IO;
using System.Linq;
using RtuAdmin.App;
using RtuAdmin.App.Framework.Security;
using RtuAdmin.App.Utilities;
using Xunit;
using Zalnemex.Security;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.Tests
{
    /// <summary>
    /// A project's files are recorded in its manifest on every save and checked against it on open.
    /// </summary>
    [Collection("Start")]
    public class ProjectIntegrityTests : IClassFixture<RunningMainWindow>
    {
        private readonly RunningMainWindow _window;

        public ProjectIntegrityTests(RunningMainWindow window)
        {
            _window = window;
        }

        private bool Validates(string folder)
        {
            return new ProjectManifestFactory(ZenmezoLogger.GetRootLogger("ProjectIntegrityTests"))
                .Create(folder, _window.Form.Presenter.Projects.CommandQueue.SynchronizingObject).Validate();
        }

        /// <summary>
        /// A closed saved project whose policy file was then changed outside the program.
        /// </summary>
        private string ChangedProject(string name)
        {
            ToolboxProject project = _window.OpenNewProject(name);
            string folder = project.ProjectPath;
            Assert.False(project.IsDirty);
            _window.OnCommandThread(() => _window.Form.Presenter.AskToSaveAndCloseProject(project));
            File.AppendAllText(Path.Combine(folder, "data.1.1"), "x");
            return folder;
        }

        [Fact]
        public void SaveWritesAManifestThatValidates()
        {
            ToolboxProject project = _window.OpenNewProject("Saved");
            File.Delete(Path.Combine(project.ProjectPath, ProjectManifest.ManifestFileName));
            var saved = false;

            _window.OnCommandThread(() => saved = project.SynchronousSave());

            Assert.True(saved);
            Assert.True(Validates(project.ProjectPath));
        }

        // The integrity path: the project is not opened, its policy file is replaced by the default
        // one and the manifest is written again, so the next open passes.
        [Fact]
        public void ChangedFileFailsValidationAndOpenTakesTheIntegrityPath()
        {
            string folder = ChangedProject("Changed");
            Assert.False(Validates(folder));
            string changedPolicy = File.ReadAllText(Path.Combine(folder, "data.1.1"));

            _window.Form.Presenter.OpenProject(folder);
            _window.OnCommandThread(() => { });

            Assert.DoesNotContain(_window.Form.Presenter.Projects, x => x.ProjectPath == folder);
            Assert.NotEqual(changedPolicy, File.ReadAllText(Path.Combine(folder, "data.1.1")));
            Assert.True(Validates(folder));
        }

        // A reset token of this user, machine and manifest that the licensing authority did not
        // sign lets nothing pass and is used up.
        [Fact]
        public void UnsignedAuthorizedTokenIsRefusedAndDeleted()
        {
            string folder = ChangedProject("Token");
            var resetService = new AuthenticationResetService(DateTime.UtcNow);
            string unsigned = resetService.GetChallengeKey(new FileInfo(Path.Combine(folder, ProjectManifest.ManifestFileName)))
                              + "\r\n| " + Convert.ToBase64String(new byte[128]) + "\r\n---------------------------";
            Assert.True(resetService.ValidateEnvironment(unsigned) && resetService.ValidateManifest(unsigned, folder));
            string token = Path.Combine(new ApplicationFolders().UnversionedProductDataFolder.FullName, "Authorized Token.txt");
            File.WriteAllText(token, unsigned);

            _window.Form.Presenter.OpenProject(folder);
            _window.OnCommandThread(() => { });

            Assert.False(File.Exists(token));
            Assert.DoesNotContain(_window.Form.Presenter.Projects, x => x.ProjectPath == folder);
            Assert.True(Validates(folder));
        }
    }
}
