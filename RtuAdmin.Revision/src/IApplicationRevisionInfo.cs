/*
 * Exposes three revision values; company and brand stay class-only.
 */
namespace RtuAdmin.Revision {
    public interface IApplicationRevisionInfo {
        string ProductName { get; }
        string FileVersion { get; }
        string InformationalVersion { get; }
    }
}
