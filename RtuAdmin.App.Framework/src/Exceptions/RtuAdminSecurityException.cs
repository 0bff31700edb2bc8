namespace RtuAdmin.App.Framework.Exceptions
{
    /// <summary>
    /// Raised when a security check fails, for example a policy that cannot be read or a permission
    /// that is not held.
    /// </summary>
    public class RtuAdminSecurityException : RtuAdminException
    {
        public RtuAdminSecurityException()
        {
        }

        public RtuAdminSecurityException(string message) : base(message)
        {
        }
    }
}
