using Zalnemex.Utilities.Logging;
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;

namespace RtuAdmin.App.Utilities.Backups
{
    /// <summary>
    /// Tracks when each project was last backed up in reminders.xml under the backups folder. The
    /// remind rate is read once, in whole days.
    /// </summary>
    public class BackupReminderService
    {
        private const int DefaultRemindRateInDays = 1;
        private readonly IClock _clock;
        private readonly ILogger _logger;
        private readonly TimeSpan _remindRate;
        private readonly string _xDocPath;
        private readonly XDocument _xdoc;

        public BackupReminderService(IClock clock, ILogger logger)
        {
            _clock = clock;
            _logger = logger;
            _xDocPath = Path.Combine(new ApplicationFolders().BackupsDataFolder.FullName, "reminders.xml");
            // A new file gets a rate of one day. An existing file must carry remindRateInDays or
            // the constructor throws.
            if (!File.Exists(_xDocPath))
            {
                _xdoc = new XDocument();
                var root = new XElement("reminders");
                root.Add(new XAttribute("remindRateInDays", DefaultRemindRateInDays));
                _xdoc.Add(root);
                _xdoc.Save(_xDocPath);
            }
            else
            {
                _xdoc = XDocument.Parse(File.ReadAllText(_xDocPath));
            }

            // Only integer days are accepted, so "1.5" fails int.Parse.
            _remindRate = TimeSpan.FromDays(int.Parse(_xdoc.Root.Attributes().Single(x => x.Name == "remindRateInDays").Value));

        }

        public bool IsTimeToRemindUser(string projectName)
        {
            var reminder = GetBackupReminder(projectName);
            // A strict comparison: with a one-day rate, exactly 24h does not remind, but 24h plus
            // one tick does.
            var isTimeToRemind = reminder.TimeExpired > _remindRate;
            return isTimeToRemind;
        }

        public TimeSpan GetTimeSinceLastBackup(string projectName)
        {
            var reminder = GetBackupReminder(projectName);
            return reminder.TimeExpired;
        }

        public void Reset(string projectName)
        {
            var reminder = GetBackupReminder(projectName);
            reminder.Reset();
            Save();
        }

        private BackupReminder GetBackupReminder(string projectName)
        {
            // A project seen for the first time gets a reminder stamped now and saved immediately.
            // The first check therefore never reminds.
            var element = _xdoc.XPathSelectElements("./reminders/reminder").SingleOrDefault(x => x.Attribute("project").Value.Equals(projectName, StringComparison.InvariantCulture));
            if (element == null)
            {
                element = new XElement("reminder");
                var reminder = new BackupReminder(element, _clock) { ProjectName = projectName };
                reminder.Reset();
                _xdoc.Root.Add(element);
                Save();
            }

            return new BackupReminder(element, _clock);
        }
        
        private void Save()
        {
            _xdoc.Save(_xDocPath);
        }
    }
}
