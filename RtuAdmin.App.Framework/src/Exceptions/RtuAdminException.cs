/*
 * Defines the application's base exception type, with a parameterless constructor and a
 * message-only constructor.
 */
using System;

namespace RtuAdmin.App.Framework.Exceptions
{
    public class RtuAdminException : Exception
    {
        public RtuAdminException()
        {
        }

        public RtuAdminException(string message) : base(message)
        {
        }
    }
}
