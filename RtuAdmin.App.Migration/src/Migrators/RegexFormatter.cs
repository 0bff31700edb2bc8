/*
 * Formatter that returns the "result" group of the pattern's match. It returns an empty string
 * unless there is exactly one match.
 */
using System.Text.RegularExpressions;

namespace RtuAdmin.App.Migration.Migrators
{
    public class RegexFormatter : IFormatter
    {
        private readonly Regex _regex;

        public RegexFormatter(string pattern)
        {
            _regex = new Regex(pattern);
        }

        public string Format(string value)
        {
            var matches = _regex.Matches(value);
            if (matches.Count == 1)
            {
                return matches[0].Groups["result"].Value;
            }
            return string.Empty;
        }
    }
}
