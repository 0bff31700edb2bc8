/*
 * Exceptions for state errors. The transition exception's logger overload writes its message to
 * the given logger at error level as soon as the exception is built, before it is thrown.
 */
using Zalnemex.Utilities.Logging;
using RtuAdmin.App.Framework.Exceptions;

namespace RtuAdmin.App.Framework.StateControl.Exceptions
{
    public class RtuAdminInvalidStateException : RtuAdminException
    {
        public RtuAdminInvalidStateException(string message) : base(message)
        {
        }        
    }


    public class RtuAdminInvalidStateTransitionException : RtuAdminException
    {
        public RtuAdminInvalidStateTransitionException(ILogger logger, string message) : this(message)
        {
            logger.Error(message);
        }

        public RtuAdminInvalidStateTransitionException(string message) : base(message)
        {
        }
    }
}
