/*
 * Formatter that returns its input unchanged.
 */
namespace RtuAdmin.App.Migration.Migrators
{
    public class NullFormatter : IFormatter
    {
        public string Format(string value)
        {
            return value;
        }
    }
}
