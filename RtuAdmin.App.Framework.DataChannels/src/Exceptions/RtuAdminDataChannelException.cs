/*
 * Base exception for data channel errors, carrying only a message passed to RtuAdminException.
 */
using RtuAdmin.App.Framework.Exceptions;

namespace RtuAdmin.App.Framework.DataChannels.Exceptions
{
    public class RtuAdminDataChannelException : RtuAdminException
    {
        public RtuAdminDataChannelException(string message)
            : base(message)
        {
        }
    }
}
