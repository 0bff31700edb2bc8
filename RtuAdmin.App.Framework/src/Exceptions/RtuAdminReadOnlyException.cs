/*
 * Declares a read-only exception that derives from RtuAdminException, so handlers that catch the
 * base type also catch it.
 */
namespace RtuAdmin.App.Framework.Exceptions
{
    public class RtuAdminReadOnlyException : RtuAdminException
    {
        public RtuAdminReadOnlyException()
        {
        }

        public RtuAdminReadOnlyException(string message) : base(message)
        {
        }
    }
}
