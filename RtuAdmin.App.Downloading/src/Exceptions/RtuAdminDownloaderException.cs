/*
 * Exception type for the downloading module, derived from the application's base exception, with
 * or without a message.
 */
using RtuAdmin.App.Framework.Exceptions;


namespace RtuAdmin.App.Downloading.Exceptions
{
    public class RtuAdminDownloaderException : RtuAdminException
    {
        public RtuAdminDownloaderException()
        {
        }


        public RtuAdminDownloaderException(string message)
            : base(message)
        {
        }
    }
}
