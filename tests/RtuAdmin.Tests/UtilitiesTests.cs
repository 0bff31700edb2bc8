using System;
using System.IO;
using System.Linq;
using RtuAdmin.App.Utilities;
using RtuAdmin.App.Utilities.Backups;
using Xunit;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.Tests
{
    public class UtilitiesTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "utilities-" + Guid.NewGuid().ToString("N"));
        // A category of its own, so the backups made here stay apart from the user's.
        private readonly string _category = "Test-" + Guid.NewGuid().ToString("N");
        private readonly ILogger _logger = ZenmezoLogger.GetRootLogger("Tests");

        public UtilitiesTests()
        {
            Directory.CreateDirectory(_folder);
        }

        public void Dispose()
        {
            Directory.Delete(_folder, true);
            var categoryFolder = BackupService.CategoryBackupFolder(_category);
            categoryFolder.Delete(true);
        }

        private string MakeProjectFolder()
        {
            var project = Path.Combine(_folder, "Site");
            Directory.CreateDirectory(Path.Combine(project, "ISaGRAF", "RTU1"));
            File.WriteAllText(Path.Combine(project, "Project.1.manifest"), "manifest");
            File.WriteAllText(Path.Combine(project, "ISaGRAF", "RTU1", "main.stf"), "PROGRAM main");
            return project;
        }

        [Fact]
        public void Backup_OfAProjectFolder_IsListedAndRestoresIntoANewFolder()
        {
            var project = MakeProjectFolder();
            var service = new BackupService(100, new Clock(), _logger);
            var request = new BackupRequest(_category);
            request.Add(new DirectoryInfo(project));

            var point = service.Backup(request);

            var item = service.GetManifest(_category).Items.Single();
            Assert.Equal(point.BackupFolder.Name, item.Id);
            Assert.Equal("B.001", item.Id);

            var restored = Directory.CreateDirectory(Path.Combine(_folder, "Site - 1"));
            Assert.True(service.Restore(restored, _category, item.Id));
            Assert.Equal("manifest", File.ReadAllText(Path.Combine(restored.FullName, "Project.1.manifest")));
            Assert.Equal("PROGRAM main", File.ReadAllText(Path.Combine(restored.FullName, "ISaGRAF", "RTU1", "main.stf")));
        }

        [Fact]
        public void RestorePoint_Restore_PutsTheFolderBackAndUsesThePointUp()
        {
            var project = MakeProjectFolder();
            var service = new BackupService(100, new Clock(), _logger);
            var request = new BackupRequest(_category);
            request.Add(new DirectoryInfo(project));
            var point = service.Backup(request);

            File.WriteAllText(Path.Combine(project, "Project.1.manifest"), "changed");
            File.WriteAllText(Path.Combine(project, "added.txt"), "new file");

            Assert.True(point.Restore());

            Assert.Equal("manifest", File.ReadAllText(Path.Combine(project, "Project.1.manifest")));
            Assert.False(File.Exists(Path.Combine(project, "added.txt")));
            Assert.False(point.Exists);
            Assert.False(Directory.Exists(point.BackupFolder.FullName));
            Assert.Empty(service.GetManifest(_category).Items);
        }

        [Fact]
        public void CommandLine_ReadsTheClockOffsetTheFlagsAndTheProjectPath()
        {
            var parser = new CommandLineParser(new[] {"-c", "01:30:00", "-d", "-t", "/home/user/Site"}, "c", "dtm");

            Assert.Null(parser.BadToken);
            Assert.Equal("01:30:00", parser.Value('c'));
            Assert.True(parser.Has('d'));
            Assert.True(parser.Has('t'));
            Assert.False(parser.Has('m'));
            Assert.Equal("/home/user/Site", parser.Name);
        }

        [Fact]
        public void CommandLine_AnUnknownArgumentBeforeTheLast_StopsParsingThere()
        {
            var parser = new CommandLineParser(new[] {"-d", "-x", "-t", "/home/user/Site"}, "c", "dtm");

            Assert.Equal("-x", parser.BadToken);
            Assert.True(parser.Has('d'));
            Assert.False(parser.Has('t'));
            Assert.Null(parser.Name);
        }
    }
}
