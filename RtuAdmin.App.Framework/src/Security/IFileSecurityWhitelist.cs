/*
 * Hands out a reentrant scope covering any number of file paths passed through params.
 */
namespace RtuAdmin.App.Framework.Security
{
    public interface IFileSecurityWhitelist
    {
        IReentrantScope GetWhitelistScope(params string[] paths);
    }
}
