/*
 * Result of a connection test; Unknown, value zero, is the default.
 */
namespace RtuAdmin.App.Framework
{
    public enum ConnectTestResult
    {
        Unknown,
        Passed,
        Failed
    }
}
