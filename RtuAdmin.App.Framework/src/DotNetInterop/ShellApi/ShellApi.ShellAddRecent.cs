/*
 * Static wrappers over SHAddToRecentDocs: AddToList adds a path as a wide string, and ClearList
 * passes a null pointer with the PIDL flag, which clears the list.
 */
using System;

namespace RtuAdmin.App.Framework.DotNetInterop.ShellApi {
    public class ShellAddRecent {
        public enum ShellAddRecentDocs {
            SHARD_PIDL = 1,
            SHARD_PATHA = 2,
            SHARD_PATHW = 3
        }

        public static void AddToList(string path) {
            ShellApi.SHAddToRecentDocs((uint) ShellAddRecentDocs.SHARD_PATHW, path);
        }

        public static void ClearList() {
            ShellApi.SHAddToRecentDocs((uint) ShellAddRecentDocs.SHARD_PIDL, IntPtr.Zero);
        }
    }
}
