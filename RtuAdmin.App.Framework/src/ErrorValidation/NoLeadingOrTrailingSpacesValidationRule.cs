/*
 * WPF validation rule that copies its length limits into a NoLeadingOrTrailingSpacesTextValidator
 * on each Validate call and turns its verdict into a ValidationResult.
 */
using System.Globalization;
using System.Windows.Controls;

namespace RtuAdmin.App.Framework.ErrorValidation
{
    public class NoLeadingOrTrailingSpacesValidationRule : ValidationRule
    {
        public NoLeadingOrTrailingSpacesValidationRule()
        {
            // These defaults allow 1 to 64 characters, so empty text fails unless MinimumLength is
            // set to 0.
            MinimumLength = 1;
            MaximumLength = 64;
        }

        public int MinimumLength { get; set; }
        public int MaximumLength { get; set; }

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            // A non-string value becomes null, which the validator always rejects.
            var text = value as string;

            var validator = new NoLeadingOrTrailingSpacesTextValidator
            {
                MinimumLength = MinimumLength,
                MaximumLength = MaximumLength
            };

            if (validator.IsValid(text))
            {
                return new ValidationResult(true, "");
            }

            // The message names the configured limits; with the defaults it reads "Must be 1 to 64
            // characters...".
            var errorMessage = string.Format("Must be {0} to {1} characters and not start or end with a white space.",
                MinimumLength, MaximumLength);
            return new ValidationResult(false, errorMessage);
        }
    }
}
