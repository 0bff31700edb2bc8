/*
 * Format validator that accepts every name, null and empty included.
 */
namespace RtuAdmin.App.Framework
{
    public class AlwaysValidFormatValidator : IFormatValidator
    {
        public bool IsValid(string name)
        {
            return true;
        }
    }
}
