/*
 * Run outcome; Apply and Close are aliases of Succeeded and Cancelled.
 */
namespace RtuAdmin.App.Framework
{
    public enum RunResult
    {
        Unknown = 0,
        Cancelled = 1,
        Succeeded = 2,
        Apply = Succeeded,
        Close = Cancelled,
        Invalid = 3
    }
}
