using System.Globalization;
using System.Windows.Controls;

namespace RtuAdmin.App.Framework.Validators
{
    /// <summary>
    /// Accepts a TCP or UDP port number, 1 to 65535, given as a number or as text.
    /// </summary>
    public class StringToEthernetPortNumberValidationRule : ValidationRule
    {
        public const int MinimumPortNumber = 1;
        public const int MaximumPortNumber = 65535;

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            int portNumber;
            var text = value == null ? null : System.Convert.ToString(value, CultureInfo.InvariantCulture);
            if (int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out portNumber) &&
                portNumber >= MinimumPortNumber && portNumber <= MaximumPortNumber)
            {
                return new ValidationResult(true, "");
            }

            return new ValidationResult(false,
                string.Format("Must be a port number from {0} to {1}.", MinimumPortNumber, MaximumPortNumber));
        }
    }
}
