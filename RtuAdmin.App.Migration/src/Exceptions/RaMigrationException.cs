/*
 * Declares an exception type that adds no members to Exception; its constructors pass any message
 * and inner exception to the base.
 */
namespace RtuAdmin.App.Migration.Exceptions
{
    using System;

    public class RaMigrationException : Exception
    {
        public RaMigrationException() {}

        public RaMigrationException(string message) : base(message) {}

        /// <summary>
        /// The causing exception becomes InnerException, keeping its stack trace.
        /// </summary>
        public RaMigrationException(string message, Exception exception) : base(message, exception) {}
    }
}
