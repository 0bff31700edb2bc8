/*
 * Invalid-state exception for a channel operation that is unavailable; the message is logged as an
 * error as soon as the exception is constructed.
 */
using Zalnemex.Utilities.Logging;
using RtuAdmin.App.Framework.StateControl.Exceptions;

namespace RtuAdmin.App.Framework.DataChannels.Exceptions
{
    public class RtuAdminChannelOperationNotAvailableException : RtuAdminInvalidStateException
    {
        public RtuAdminChannelOperationNotAvailableException(string message, ILogger logger) : base(message)
        {
            logger.Error(message);
        }
    }
}
