/*
 * Accepts a value only if it is a string that IPAddress parses and that splits into exactly four
 * dot-separated parts; any failure reports the fixed message given to the constructor.
 */
using System.Net;

namespace RtuAdmin.App.Framework.ErrorValidation
{
    using System.ComponentModel.DataAnnotations;

    public class IPAddressValidation : ValidationAttribute
    {
        private readonly string _message;

        public IPAddressValidation(string message)
        {
            _message = message;
        }

        public override string FormatErrorMessage(string name)
        {
            return _message;
        }

        public override bool IsValid(object value)
        {
            var ipAddressCandidate = value as string;
            // A non-string value becomes null, which TryParse rejects, and the && keeps Has4Parts
            // from splitting null.
            return CanParseAsIPAddress(ipAddressCandidate) && Has4Parts(ipAddressCandidate);
        }

        /// <summary>
        /// TryParse also accepts shorthand such as "10.1" or IPv6 "::1", so requiring four parts
        /// rejects those.
        /// </summary>
        private bool Has4Parts(string ipAddressCandidate)
        {
            var items = ipAddressCandidate.Split('.');
            return items.Length == 4;
        }

        private bool CanParseAsIPAddress(string ipAddressCandidate)
        {
            IPAddress ipAddress;
            return IPAddress.TryParse(ipAddressCandidate, out ipAddress);
        }
    }
}
