/*
 * An IRtuLoader whose LoadRtu ignores its arguments, for callers that need a loader but no
 * loading.
 */
using RtuAdmin.App.Framework.Security;

namespace RtuAdmin.App.IsaGrafCs
{
    public class NullRtuLoader : IRtuLoader
    {
        public void LoadRtu(string path, IReentrantScope whitelistScope)
        {
            // don't do anything
        }
    }
}
