/*
 * Invalid state transition exception that formats its message from a template and arguments. It
 * logs the unformatted template with the same arguments at construction. If the template needs
 * more arguments than given, string.Format throws FormatException.
 */
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.App.Framework.DataChannels.Exceptions
{
    public class RtuAdminDataChannelInvalidStateTransitionException : RtuAdminDataChannelException
    {
        public RtuAdminDataChannelInvalidStateTransitionException(ILogger logger, string message, params object[] args)
            : base(string.Format(message, args))
        {
            logger.Error(message, args);
        }
    }
}
