using System.Diagnostics;

namespace RtuAdmin.App.Utilities
{
    public static class DebugUtil
    {
        public static void Assert(bool condition, string message)
        {
            Debug.Assert(condition, message);
        }

        public static void DebugWriteLine(string message)
        {
            Debug.WriteLine(message);
        }
    }
}
