/*
 * Fills {Name} placeholders in text with the current values of public properties declared directly
 * on the objects passed to the constructor. It then rejects any result that still contains a
 * braced token.
 */
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using RtuAdmin.App.Framework.Exceptions;

namespace RtuAdmin.App.Framework.ModelLayer
{
    public class KeyworkReplacementFormatter
    {
        private readonly object[] _configurationSections;

        public KeyworkReplacementFormatter(params object[] configurationSections)
        {
            _configurationSections = configurationSections;
        }

        public string[] Format(IEnumerable<string> patterns)
        {
            var results = new List<string>();
            foreach (string pattern in patterns)
            {
                results.Add(Format(pattern));
            }
            return results.ToArray();
        }

        public string Format(string pattern)
        {
            var settingProperties = new List<PropertyInfo>();
            var foundAt = new Dictionary<PropertyInfo, object>();
            foreach (object configurationSection in _configurationSections)
            {
                PropertyInfo[] propertyInfo = configurationSection.GetType()
                    .GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                settingProperties.AddRange(propertyInfo);
                foreach (PropertyInfo info in propertyInfo)
                {
                    foundAt.Add(info, configurationSection);
                }
            }

            var result = new StringBuilder(pattern);
            foreach (PropertyInfo settingProperty in settingProperties)
            {
                string patternSubstring = string.Format("{{{0}}}", settingProperty.Name);
                object value = settingProperty.GetValue(foundAt[settingProperty], null);
                // A null value leaves its placeholder in place, and the check below then turns
                // that into a failure.
                if (value != null)
                {
                    result.Replace(patternSubstring, value.ToString());
                }
            }
            string s = result.ToString();
            // Any opening brace followed later by a closing brace, with at least one character
            // between, counts as leftover, so literal braces in a pattern also fail, though "{}"
            // does not.
            var validator = new Regex(@"\{.+\}");
            if (validator.IsMatch(s))
            {
                throw new RtuAdminException("Keyword replacement failed.");
            }
            return s;
        }
    }
}
