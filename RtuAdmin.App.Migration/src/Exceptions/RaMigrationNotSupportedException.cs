/*
 * Signals a migration that cannot be performed, carrying only a message.
 */
namespace RtuAdmin.App.Migration.Exceptions
{
    public class RaMigrationNotSupportedException : RaMigrationException
    {
        public RaMigrationNotSupportedException(string message) : base(message)
        {
        }
    }
}
