using RtuAdmin.App.Framework;
using RtuAdmin.App.Framework.Context;
using RtuAdmin.App.Framework.ModelLayer.Models.Security;
using RtuAdmin.App.Framework.Security;
using RtuAdmin.App.Framework.Security.Policy;
using RtuAdmin.Users.Commands;
using Xunit;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.Tests
{
    public class UsersTests
    {
        // The project's sign-in state as the commands read it.
        private class FakeAuthentication : IAuthenticationService
        {
            public bool ProjectIsSecured { get; set; }
            public IUserModel CurrentUser { get; set; }
            public PolicyId PolicyId { get; set; }
            public IUserModel IsValid(string userName, string password) { return null; }
            public bool IsValid(IUserModel user, string password) { return false; }
            public bool Login(string userName, string password) { return false; }
            public bool Login(IUserModel user, string password) { return false; }
        }

        private static readonly ILogger Logger = new NLogLogger("UsersTests");

        private static SelectedContextManager Context()
        {
            return new SelectedContextManager(new ChangeBroadcaster<SelectedContextChangedEvent>(), Logger);
        }

        [Fact]
        public void AddRoleIsOfferedOnlyWhileTheProjectIsSecuredAndTellsEachChange()
        {
            var context = Context();
            var authentication = new FakeAuthentication { ProjectIsSecured = false, CurrentUser = new CanDoAnythingUserModel() };
            var command = new AddRoleCommand(context, null, null, authentication, null, Logger);
            var changes = 0;
            command.CanExecuteChanged += (sender, e) => changes++;

            Assert.False(command.CanExecute(null));

            authentication.ProjectIsSecured = true;
            context.OnFocusChanged(new object());
            context.OnFocusChanged(new object());

            Assert.True(command.CanExecute(null));
            Assert.Equal(1, changes);
        }

        [Fact]
        public void BackupIsOfferedWithoutSecurityAndFollowsTheWindowsEnableState()
        {
            var command = new BackupProjectCommand(null, Context(), null, null, null, Logger);

            Assert.True(command.CanExecute(null));
            Assert.False(command.CanExecute(false));
            Assert.False(command.CanExecute(null));
            Assert.True(command.CanExecute(true));
        }
    }
}
