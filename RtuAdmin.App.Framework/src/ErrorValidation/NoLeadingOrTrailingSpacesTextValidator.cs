/*
 * Checks that text is within a length range and neither starts nor ends with white space, using a
 * regex built on each call.
 */
using System.Text.RegularExpressions;

namespace RtuAdmin.App.Framework.ErrorValidation
{
    public class NoLeadingOrTrailingSpacesTextValidator
    {
        public int MinimumLength { get; set; }
        public int MaximumLength { get; set; }

        public bool IsValid(string text)
        {
            if (text == null)
            {
                return false;
            }
            if (text.Length == 0)
            {
                return MinimumLength == 0;
            }

            // The lookahead consumes nothing, so length is the middle run plus the final
            // character: min 1, max 64 gives .{0,63} and 1–64 characters.
            var minimumLength = MinimumLength == 0 ? 0 : MinimumLength - 1;
            var regexPattern = string.Format(@"^(?!\s).{{{0},{1}}}[^\s]$", minimumLength, MaximumLength - 1);
            var regex = new Regex(regexPattern);
            return regex.IsMatch(text);
        }
    }
}
