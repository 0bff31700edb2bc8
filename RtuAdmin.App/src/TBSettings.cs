using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace RtuAdmin.App
{
    /// <summary>
    /// The recently opened projects, kept in the user setting RecentlyOpenedProjects as one
    /// "path|time" line per project, newest first.
    /// </summary>
    public static class TBSettings
    {
        private const int MaxRecentProjects = 10;

        public static Dictionary<string, DateTime> GetRecentProjects()
        {
            var result = new Dictionary<string, DateTime>(StringComparer.OrdinalIgnoreCase);
            string text = Properties.Settings.Default.RecentlyOpenedProjects ?? "";
            foreach (string line in text.Split(new[] {'\r', '\n'}, StringSplitOptions.RemoveEmptyEntries))
            {
                int sep = line.LastIndexOf('|');
                string path = sep < 0 ? line : line.Substring(0, sep);
                DateTime opened;
                if (sep < 0 || !DateTime.TryParse(line.Substring(sep + 1), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out opened))
                {
                    opened = DateTime.MinValue;
                }
                if (path.Length > 0 && !result.ContainsKey(path))
                {
                    result.Add(path, opened);
                }
            }
            return result;
        }

        /// <summary>
        /// Puts the project folder at the top of the list and saves the settings.
        /// </summary>
        public static void AddRecentProject(string projectPath, DateTime opened)
        {
            var list = GetRecentProjects().Where(x => !string.Equals(x.Key, projectPath, StringComparison.OrdinalIgnoreCase)).ToList();
            list.Insert(0, new KeyValuePair<string, DateTime>(projectPath, opened));
            Properties.Settings.Default.RecentlyOpenedProjects = string.Join("\n",
                list.Take(MaxRecentProjects).Select(x => x.Key + "|" + x.Value.ToString("o", CultureInfo.InvariantCulture)));
            Properties.Settings.Default.Save();
        }
    }
}
