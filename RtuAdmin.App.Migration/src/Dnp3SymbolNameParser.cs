/*
 * Checks and repairs DNP3 symbol names built as "DNP", then optional digits, then one type code
 * out of AI, AO, BI, BO, BC or FC, then at least one digit. IsValid demands an exact,
 * case-sensitive match and reports any failure. Normalise extracts a looser, case-insensitive
 * match and upper-cases it. GetDataType returns the type code.
 */
using System;
using System.Text.RegularExpressions;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Migration.Exceptions;

namespace RtuAdmin.App.Migration
{
    public class Dnp3SymbolNameParser : IFormatValidator
    {
        private readonly IReport _report;
        private readonly Regex _regex;

        public Dnp3SymbolNameParser(IReport report)
        {
            _report = report;
            // Anchored at both ends, so "DNP56BI456" matches with dataType "BI", while "dnpBI4"
            // and "DNPBI4 x" do not.
            _regex = new Regex(@"^DNP\d*(?<dataType>((AI)|(AO)|(BI)|(BO)|(BC)|(FC)))\d+$");
        }

        public string GetDataType(string name)
        {
            try
            {
                // A name that does not match yields an empty string rather than an exception; a
                // null name makes Match throw, and that exception is rewrapped here.
                return _regex.Match(name).Groups["dataType"].Value;
            }
            catch (Exception exception)
            {
                throw new RaMigrationException(string.Format("DNP3 symbol name '{0}' format error.", name), exception);
            }
        }

        public bool IsValid(string name)
        {
            var match = _regex.Match(name);
            if (match.Success == false || match.Groups["dataType"].Success == false)
            {
                _report.Error("'{0}' is an invalid DNP3 variable name. Valid examples are DNPAI123 or DNP56BI456.", name);
                return false;
            }

            return true;
        }

        public string Normalise(string name)
        {
            // Leading whitespace and any trailing text are dropped, so "  dnpai12 spare" becomes
            // "DNPAI12"; a name without this shape yields an empty string.
            var normaliseRegex = new Regex(@"^\s*(?<name>DNP\d*((AI)|(AO)|(BI)|(BO)|(BC)|(FC))\d+).*$", RegexOptions.IgnoreCase);

            var match = normaliseRegex.Match(name);

            if (match.Success && match.Groups["name"].Success)
            {
                return match.Groups["name"].Value.ToUpper();
            }
            else
            {
                return string.Empty;
            }
        }
    }
}
