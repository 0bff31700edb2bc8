// ReSharper disable once CheckNamespace
namespace RtuAdmin.App.Framework.ErrorValidation
{
    using System.ComponentModel.DataAnnotations;

    public class NoLeadingOrTrailingSpacesValidationAttribute : ValidationAttribute
    {
        private readonly string _name;


        public NoLeadingOrTrailingSpacesValidationAttribute(int minimumLength, int maximumLength, string name = "")
        {
            // A non-blank name replaces the member name that the framework passes to
            // FormatErrorMessage.
            _name = name;
            MinimumLength = minimumLength;
            MaximumLength = maximumLength;
        }


        public int MinimumLength { get; private set; }
        public int MaximumLength { get; private set; }


        public override string FormatErrorMessage(string name)
        {
            name = string.IsNullOrWhiteSpace(_name) ? name : _name;
            var errorMessage = "";
            // A minimum of zero or less selects the "up to" wording; for example, minimum 1 and
            // maximum 32 with name "site name" gives "The site name must be 1 to 32 characters and
            // not start or end with a white space."
            if (MinimumLength > 0)
            {
                errorMessage = string.Format("The {0} must be {1} to {2} characters and not start or end with a white space.", name, MinimumLength, MaximumLength);
            }
            else
            {
                errorMessage = string.Format("The {0} may be up to {1} characters but must not start or end with a white space.", name, MaximumLength);
            }
            return errorMessage;
        }


        public override bool IsValid(object value)
        {
            var validator = new NoLeadingOrTrailingSpacesTextValidator {MinimumLength = MinimumLength, MaximumLength = MaximumLength};
            // Any non-string value reaches the text validator as null, so that validator decides
            // how null and non-string input are judged.
            return validator.IsValid(value as string);
        }
    }
}
