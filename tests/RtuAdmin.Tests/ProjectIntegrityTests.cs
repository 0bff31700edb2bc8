using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Moq;
using RtuAdmin.App;
using RtuAdmin.App.Framework.DotNetInterop;
using RtuAdmin.App.Framework.Security;
using RtuAdmin.App.Utilities;
using RtuAdmin.Users.Commands;
using Xunit;
using Zalnemex.Security;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.Tests
{
    /// <summary>
    /// A project's files are recorded in its manifest on every save and checked against it on open;
    /// securing and logging on keep it in step.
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

        /// <summary>
        /// A saved project secured through Secure Project's command (the Admin password set at its
        /// prompt, which is WPF) and closed.
        /// </summary>
        private string SecuredProject(string name)
        {
            ToolboxProject project = _window.OpenNewProject(name);
            var owner = Mock.Of<IOwningWindow>(x => x.Dispatcher == new DelegatingDispatcher(a => a.DynamicInvoke()));
            new SecureProjectCommand(project.Authentication, project, owner, (user, access, title) =>
            {
                access.ChangePassword(user, "s3cret");
                return true;
            }).Execute(project);
            project.Dispatcher.Invoke(() => { }).Wait();
            _window.OnCommandThread(() => _window.Form.Presenter.AskToSaveAndCloseProject(project));
            return project.ProjectPath;
        }

        /// <summary>
        /// File > Open of a secured project, logging on as Admin; null when it is not opened.
        /// </summary>
        private ToolboxProject OpenAsAdmin(string folder)
        {
            _window.AnswerForm<LoginForm>("OK", "Admin", "s3cret");
            _window.Form.Presenter.OpenProject(folder);
            _window.OnCommandThread(() => { });
            return _window.Form.Presenter.Projects.SingleOrDefault(x => x.ProjectPath == folder);
        }

        // Secure Project, close, open: the manifest check passes and the project opens secured,
        // with the Admin user signed in by the password set when securing.
        [Fact]
        public void SecuredProjectOpensAgainSecuredWithItsUsers()
        {
            ToolboxProject project = OpenAsAdmin(SecuredProject("Secured"));

            Assert.NotNull(project);
            Assert.True(project.IsSecured);
            Assert.Equal("Admin", project.Authentication.CurrentUser.UserName);
            Assert.True(project.Operations.AddUserCommand.CanExecute(null));
        }

        // The policy saved after a log-on keeps the manifest in step: the next open passes the
        // check (a secured project with no RTUs).
        [Fact]
        public void LogOnLeavesTheSecuredProjectOpenable()
        {
            string folder = SecuredProject("LoggedOn");
            ToolboxProject project = OpenAsAdmin(folder);
            _window.OnCommandThread(() => _window.Form.Presenter.AskToSaveAndCloseProject(project));

            Assert.True(Validates(folder));
        }

        // Save As of a secured project opens the copy with the same user signed in, without a log-on.
        [Fact]
        public void SaveAsOfASecuredProjectOpensTheCopySignedIn()
        {
            OpenAsAdmin(SecuredProject("SaveAs"));
            string copy = Path.Combine(_window.Root, "SaveAs", "Copied");

            _window.AnswerFileDialog(copy);
            _window.Form.Presenter.SaveAsProject();
            bool asked = !Task.Run(() => _window.OnCommandThread(() => { })).Wait(TimeSpan.FromSeconds(60));
            if (asked)
            {
                // Cancel the log-on, so that the window goes on.
                _window.AnswerForm<LoginForm>("Cancel");
            }

            Assert.False(asked, "The copy asked for a log-on.");
            Assert.Equal("Admin", _window.Form.Presenter.Projects.Single(x => x.ProjectPath == copy).Authentication.CurrentUser.UserName);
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
