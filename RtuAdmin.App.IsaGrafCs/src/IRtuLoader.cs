/*
 * Loads an RTU from a path inside a whitelist scope supplied by the caller.
 */
using RtuAdmin.App.Framework.Security;

namespace RtuAdmin.App.IsaGrafCs
{
    public interface IRtuLoader
    {
        void LoadRtu(string path, IReentrantScope whitelistScope);        
    }
}
