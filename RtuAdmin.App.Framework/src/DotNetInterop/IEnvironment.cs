/*
 * Read-only machine name, operating system, user domain and user name values.
 */
namespace RtuAdmin.App.Framework.DotNetInterop
{
    public interface IEnvironment
    {
        string MachineName { get; }
        string OperatingSystem { get; }
        string UserDomainName { get; }
        string UserName { get;  }
    }
}
