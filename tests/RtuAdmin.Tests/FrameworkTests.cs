using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using IxvoRio.NWorkflow.ProgressMonitoring;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Framework.Config;
using RtuAdmin.App.Framework.DataLayer.XmlDb.Entities;
using RtuAdmin.App.Framework.LegacyInterop;
using RtuAdmin.App.Framework.ModelLayer.Factories;
using RtuAdmin.App.Framework.ModelLayer.Models.Security;
using RtuAdmin.App.Framework.ModelLayer.Repositories.Security;
using RtuAdmin.App.Framework.Presenters;
using RtuAdmin.App.Framework.Security;
using RtuAdmin.App.Framework.Security.Persistence;
using RtuAdmin.App.Framework.Security.Policy;
using RtuAdmin.App.Framework.Security.Policy.Store;
using RtuAdmin.App.Framework.Security.RBAC;
using RtuAdmin.App.Framework.Subscriptions;
using RtuAdmin.App.Framework.Synchronisation;
using RtuAdmin.App.Utilities;
using Xunit;
using Zalnemex.Security;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.Tests
{
    public class FrameworkTests : IDisposable
    {
        private const string PolicyFileName = "data.1.1";
        private const string PolicySchema = "RtuAdmin.App.Framework.Security.SecurityPolicySchema.xsd";

        private static readonly ILogger Logger = new NLogLogger("FrameworkTests");
        private readonly UserPasswordKeyAlgorithm _keyAlgorithm = new UserPasswordKeyAlgorithm(new PasswordKeyAlgorithm());
        private readonly string _projectFolder;

        public FrameworkTests()
        {
            _projectFolder = Path.Combine(Path.GetTempPath(), "FrameworkTests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(_projectFolder);
        }

        public void Dispose()
        {
            Directory.Delete(_projectFolder, true);
        }

        // The project's policy file as the project reads and writes it.
        private EncryptedXmlFilePersistenceService PolicyFile()
        {
            return new EncryptedXmlFilePersistenceService(_projectFolder, PolicyFileName, PolicySchema, new AesEncryption(), Logger);
        }

        // Joins policy entity, model and access controller the way the access controller factory does.
        private PolicyAuthenticationAndAccessController OpenPolicy()
        {
            var clock = new Clock();
            var subscriptionService = new SubscriptionService(Logger);
            var policyEntity = new SecurityPolicyEntity(PolicyFile(), subscriptionService, new EntityToken(), clock, Logger);
            var model = new PolicyModelFactory(subscriptionService, policyEntity, clock, Logger).Create(policyEntity.Token, null);
            policyEntity.Load();
            model.Initialise();
            return new PolicyAuthenticationAndAccessController(model, _keyAlgorithm,
                new StateBroadcaster<IAccessControl>(new ChangeBroadcaster<IAccessControl>()), Logger,
                (user, accessControl, title) => false, null);
        }

        private void WriteDefaultPolicy(string adminPassword)
        {
            new DefaultPolicyFileWriter(_keyAlgorithm.GetKey(adminPassword)).Write(Path.Combine(_projectFolder, PolicyFileName));
        }

        [Fact]
        public void AdministratorLogsInWithThePasswordOfTheDefaultPolicy()
        {
            WriteDefaultPolicy("s3cret");
            var access = OpenPolicy();

            Assert.True(access.Login("Admin", "s3cret"));
            Assert.Equal("Admin", access.CurrentUser.UserName);
        }

        [Fact]
        public void WrongPasswordOrUnknownUserIsRefused()
        {
            WriteDefaultPolicy("s3cret");
            var access = OpenPolicy();
            access.MakeSecure();

            Assert.False(access.Login("Admin", "S3cret"));
            Assert.False(access.Login("Nobody", "s3cret"));
            Assert.Null(access.IsValid("Admin", ""));
        }

        [Fact]
        public void PermissionIsGrantedOnlyThroughTheUsersRoles()
        {
            WriteDefaultPolicy("s3cret");
            var access = OpenPolicy();
            var policy = access.Policy;
            var operatorUser = access.AddUser("Operator", "op");
            var role = policy.Roles.InsertNew();
            role.Name = "Operators";
            role.Id = policy.NextRoleId++;
            role.Add(policy.Permissions.Single(x => x.Id == PermissionID.Download));
            role.Add(operatorUser);
            access.MakeSecure();

            Assert.True(access.Login("Operator", "op"));
            Assert.True(access.HasPermission(PermissionID.Download));
            Assert.True(access.HasPermission(PermissionID.RtuWrite));
            Assert.False(access.HasPermission(PermissionID.ManageUsers));
            Assert.False(access.HasPermissionToSaveProject());

            Assert.True(access.Login("Admin", "s3cret"));
            Assert.True(access.HasPermission(PermissionID.ManageUsers));
            Assert.True(access.HasPermissionToSaveProject());
        }

        [Fact]
        public void UnsecuredProjectAllowsEverythingUntilSecured()
        {
            WriteDefaultPolicy("s3cret");
            var access = OpenPolicy();
            access.AddUser("Viewer", "v");

            Assert.False(access.ProjectIsSecured);
            Assert.True(access.HasPermission(PermissionID.Configure));

            access.MakeSecure();
            Assert.True(access.Login("Viewer", "v"));
            Assert.False(access.HasPermission(PermissionID.Configure));
        }

        [Fact]
        public void PolicyFileIsEncryptedAndSavedChangesReadBack()
        {
            WriteDefaultPolicy("s3cret");

            var cipherText = File.ReadAllText(Path.Combine(_projectFolder, PolicyFileName));
            Assert.DoesNotContain("Admin", cipherText);
            var admin = PolicyFile().Read().Descendants("user").Single();
            Assert.Equal("Admin", admin.Attribute("name").Value);

            var access = OpenPolicy();
            access.AddUser("Operator", "op");
            access.Policy.Save();

            var reopened = OpenPolicy();
            reopened.MakeSecure();
            Assert.True(reopened.Login("Operator", "op"));
        }

        // A policy document holding the default policy, made secure under the given id.
        private XDocument SecuredPolicyDocument(string policyId, string adminPassword)
        {
            WriteDefaultPolicy(adminPassword);
            var document = PolicyFile().Read();
            new PoliciesXml(document, new Clock(), Logger).Policies.Single().Id = policyId;
            return document;
        }

        [Fact]
        public void MergingPoliciesAddsMissingUsersAndKeepsTheNewerEdit()
        {
            var policyId = Guid.NewGuid().ToString();
            var project = SecuredPolicyDocument(policyId, "old");
            var rtu = SecuredPolicyDocument(policyId, "new");
            var rtuUsers = rtu.Descendants("users").Single();
            var rtuAdmin = rtuUsers.Elements("user").Single();
            rtuAdmin.SetAttributeValue("lastEdited", "2100-01-01T00:00:00Z");
            rtuUsers.Add(new XElement("user", new XAttribute("name", "Operator"), new XAttribute("passwordHash", _keyAlgorithm.GetKey("op")),
                new XAttribute("lastEdited", "2000-01-01T00:00:00Z")));

            var strategy = new PolicyMergeStrategy(new Clock(), Logger);
            var merged = new XmlPolicyMergeService(strategy, null, new ChangeBroadcaster<IPolicyMergeService>(),
                new OpenProjectPolicyDocument(project), new OpenProjectPolicyDocument(rtu)).Read();

            var users = merged.Descendants("user").ToDictionary(x => x.Attribute("name").Value);
            Assert.Equal(new[] {"Admin", "Operator"}, users.Keys.OrderBy(x => x));
            Assert.True(_keyAlgorithm.IsAMatch("new", users["Admin"].Attribute("passwordHash").Value));
        }

        [Fact]
        public void MergingIgnoresAnotherPolicy()
        {
            var project = SecuredPolicyDocument(Guid.NewGuid().ToString(), "old");
            var other = SecuredPolicyDocument(Guid.NewGuid().ToString(), "new");
            other.Descendants("user").Single().SetAttributeValue("lastEdited", "2100-01-01T00:00:00Z");

            var strategy = new PolicyMergeStrategy(new Clock(), Logger);
            strategy.Reset(project);

            Assert.False(strategy.Merge(other));
            Assert.True(_keyAlgorithm.IsAMatch("old", project.Descendants("user").Single().Attribute("passwordHash").Value));
        }

        [Fact]
        public void PolicyStoreLoadsThePoliciesKeptForTheUser()
        {
            var policyId = Guid.NewGuid().ToString();
            var strategy = new PolicyMergeStrategy(new Clock(), Logger);
            strategy.Reset(SecuredPolicyDocument(policyId, "s3cret"));
            try
            {
                new PolicyInLocalStorePersistence(strategy, new AesEncryption(), Logger).Write(strategy.Document);

                var store = new PolicyStore(Logger);
                store.Load();

                Assert.Contains(store.GetAll(), x => x.Id.Equals(policyId));
            }
            finally
            {
                File.Delete(Path.Combine(new ApplicationFolders().PolicyStore.FullName, policyId));
            }
        }

        // Runs every call at once, as on the project's command thread.
        private class SameThreadDispatcher : ISynchronizeInvoke
        {
            public bool InvokeRequired
            {
                get { return false; }
            }

            public IAsyncResult BeginInvoke(Delegate method, object[] args)
            {
                throw new NotSupportedException();
            }

            public object EndInvoke(IAsyncResult result)
            {
                throw new NotSupportedException();
            }

            public object Invoke(Delegate method, object[] args)
            {
                return method.DynamicInvoke(args);
            }
        }

        private IProjectManifest BuildManifest()
        {
            File.WriteAllBytes(Path.Combine(_projectFolder, "tb3.mdb"), new byte[] {1, 2, 3, 4});
            Directory.CreateDirectory(Path.Combine(_projectFolder, "rtunet"));
            File.WriteAllText(Path.Combine(_projectFolder, "rtunet", "appli.x"), "logic");
            var manifest = new ProjectManifestFactory(Logger).Create(_projectFolder, new SameThreadDispatcher());
            manifest.BuildAndWrite();
            return manifest;
        }

        [Fact]
        public void ManifestValidatesAnUnchangedProjectAndFailsAChangedFile()
        {
            var manifest = BuildManifest();

            Assert.True(manifest.Validate());

            File.WriteAllText(Path.Combine(_projectFolder, "rtunet", "appli.x"), "changed logic");
            Assert.False(manifest.Validate());
        }

        [Fact]
        public void ManifestFailsAMissingFileAndIgnoresExcludedExtensions()
        {
            var manifest = BuildManifest();
            File.WriteAllText(Path.Combine(_projectFolder, "export.xls"), "not signed");
            Assert.True(manifest.Validate());

            File.Delete(Path.Combine(_projectFolder, "tb3.mdb"));
            Assert.False(manifest.Validate());
        }

        [Fact]
        public void ManifestIsOnlyCheckedFromSchemaVersionFive()
        {
            var manifest = BuildManifest();
            File.WriteAllText(Path.Combine(_projectFolder, "tb3.mdb"), "changed");

            Assert.True(manifest.Validate(new App.Migration.SchemaVersion(4, 9, 0)));
            Assert.False(manifest.Validate(new App.Migration.SchemaVersion(5, 0, 0)));
        }

        [Fact]
        public void WhitelistingAFolderStillChecksAFolderWhoseNameStartsTheSame()
        {
            var manifest = BuildManifest();

            using (var scope = manifest.GetWhitelistScope(Path.Combine(_projectFolder, "rtu")))
            {
                scope.Enter();
                File.WriteAllText(Path.Combine(_projectFolder, "rtunet", "appli.x"), "changed logic");
                Assert.False(manifest.Validate());
            }
        }

        [Fact]
        public void ProgressMessageStartingWithATildeReplacesTheEarlierMessages()
        {
            var progress = new ProgressInfo {Message = "Connecting", Inner = new ProgressInfo {Message = "~Download cancelled."}};

            Assert.Equal("Download cancelled.", ProgressEventMessageFormatter.Format(progress));
        }

        [Fact]
        public void FtaSettingsOfAnRtuAreFoundAndRemovedByItsIdString()
        {
            var rtus = new SeFtaServerRtuCollection();
            var id = Guid.NewGuid();
            var settings = rtus.Get(id);

            Assert.Same(settings, rtus[id.ToString()]);
            rtus.Remove(id.ToString());
            Assert.Equal(0, rtus.Count);
        }

        // File > Exit with unsaved projects: Cancel at one project's prompt skips the projects after
        // it, and the sequence still reports, once, that it was cancelled.
        [Fact]
        public void CommandsSequenceCancelledByACommandSkipsTheRestAndStillFinishes()
        {
            var queue = (CommandQueue) FeatureTests.NewCommandQueue(Logger);
            var ran = new List<string>();
            var finished = new TaskCompletionSource<bool>();
            var sequence = new QueuedCommandsSequence(queue, cancelled => finished.SetResult(cancelled));
            sequence.Enqueue("first", () => ran.Add("first"), x => true, "Save and close project");
            sequence.Enqueue("second", () => ran.Add("second"), x => false, "Save and close project");
            sequence.Start();

            Assert.True(finished.Task.Wait(TimeSpan.FromSeconds(10)), "The sequence never finished.");
            Assert.True(finished.Task.Result);
            Assert.Equal(new[] {"first"}, ran);
            queue.Close();
        }
    }
}
