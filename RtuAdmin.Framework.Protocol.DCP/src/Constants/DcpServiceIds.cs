/*
 * Service identifiers numbered implicitly: SessionService 0, FileService 1, ShellService 2.
 */
namespace RtuAdmin.Framework.Protocol.DCP.Constants
{
    public enum DcpServiceIds
    {
        SessionService,
        FileService,
        ShellService
    }
}
