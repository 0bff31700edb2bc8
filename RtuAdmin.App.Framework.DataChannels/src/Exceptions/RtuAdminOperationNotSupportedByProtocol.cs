/*
 * Invalid-state exception with a fixed message, for operations the protocol driver does not
 * support.
 */
using RtuAdmin.App.Framework.StateControl.Exceptions;

namespace RtuAdmin.App.Framework.DataChannels.Exceptions
{
    public class RtuAdminOperationNotSupportedByProtocol : RtuAdminInvalidStateException
    {
        public RtuAdminOperationNotSupportedByProtocol() : base("The operation is not supported the protocol driver.")
        {
        }
    }
}
