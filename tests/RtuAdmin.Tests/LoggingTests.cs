using System;
using System.IO;
using System.Linq;
using NLog;
using RtuAdmin.App.Utilities;
using Xunit;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.Tests
{
    /// <summary>
    /// The program's loggers writing through the NLog configuration shipped beside it, into the
    /// product's Logs folder.
    /// </summary>
    public class LoggingTests
    {
        [Fact]
        public void LoggerWritesAnEntryToTheLogFile()
        {
            var marker = Guid.NewGuid().ToString("N");

            CseLogger.GetRootLogger("App").Info("Application starting {0}", marker);
            LogManager.Flush();

            Assert.Contains(ReadLogs().Split('\n'), line => line.Contains("INFO") && line.Contains("App Application starting " + marker));
        }

        [Fact]
        public void ChildLoggerWritesExceptionsUnderItsDottedName()
        {
            var marker = Guid.NewGuid().ToString("N");
            var child = ZenmezoLogger.GetRootLogger("Root").GetChild("Transaction.Connect");

            child.ErrorException("Connect failed " + marker, new InvalidOperationException("Refused " + marker));
            LogManager.Flush();

            var logs = ReadLogs();
            Assert.Contains(logs.Split('\n'), line => line.Contains("ERROR") && line.Contains("Root.Transaction.Connect Connect failed " + marker));
            Assert.Contains("System.InvalidOperationException: Refused " + marker, logs);
        }

        private static string ReadLogs()
        {
            var folder = new ApplicationFolders().LogFolder;
            Assert.True(Directory.Exists(folder), "No log folder " + folder);
            return string.Concat(Directory.GetFiles(folder, "*.log").Select(ReadShared));
        }

        private static string ReadShared(string path)
        {
            using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (var reader = new StreamReader(stream))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
