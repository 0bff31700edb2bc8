// Stand-in for WPF's System.Windows.Controls.ValidationRule and ValidationResult
// (PresentationFramework): see Application.cs. The port pass-through model checks its port number
// with a rule derived from these, also when no WPF view is shown.
using System.Globalization;

namespace System.Windows.Controls
{
    public abstract class ValidationRule
    {
        protected ValidationRule()
        {
        }

        public abstract ValidationResult Validate(object value, CultureInfo cultureInfo);
    }

    public class ValidationResult
    {
        public ValidationResult(bool isValid, object errorContent)
        {
            IsValid = isValid;
            ErrorContent = errorContent;
        }

        public bool IsValid { get; }

        public object ErrorContent { get; }
    }
}
