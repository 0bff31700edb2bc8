using System;
using System.Linq;
using System.Xml.Linq;

namespace RtuAdmin.App.Utilities.Backups
{
    /// <summary>
    /// A view over one &lt;reminder&gt; element. Writes change the shared XDocument, and the caller
    /// must save it.
    /// </summary>
    public class BackupReminder
    {
        private readonly XElement _element;
        private readonly IClock _clock;

        public BackupReminder(XElement element, IClock clock)
        {
            _element = element;
            _clock = clock;
        }

        public TimeSpan TimeExpired
        {
            // Positive once time has passed since the last reset. It is negative if the stored
            // time lies in the future.
            get { return _clock.UtcNow - LastTimeUtc; }
        }

        private void SetAttribute(string attributeName, string value)
        {
            // Adds the attribute when it is absent, so this setter works on a bare element.
            var attribute = _element.Attributes().SingleOrDefault(x => x.Name == attributeName);
            if (attribute == null)
            {
                attribute = new XAttribute(attributeName, value);
                _element.Add(attribute);
            }

            attribute.Value = value;
        }

        public void Reset()
        {
            SetAttribute("lastTimeUtc", _clock.UtcNow.ToXmlDateTimeUtc());
        }

        public DateTime LastTimeUtc
        {
            // Throws if lastTimeUtc is missing, which is why new reminders are reset before use.
            get { return DateTime.Parse(_element.Attributes().Single(x => x.Name == "lastTimeUtc").Value).ToUniversalTime(); }
        }

        public string ProjectName
        {
            get { return _element.Attributes().Single(x => x.Name == "project").Value; }
            set { SetAttribute("project", value); }
        }

    }
}
