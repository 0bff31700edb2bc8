/*
 * Empty protocol with null paths and zero efficiency, used until a real protocol is chosen.
 */
namespace RtuAdmin.App.Framework.ModelLayer
{
    public class NullProtocolInfo : IProtocolDependentUpdaterInfo
    {
        public string DownloadUsrTgzTargetPath { get; set; }
        public double FileDownloadEfficiency { get; set; }
        public string UpdaterAuditFilePath { get; set; }
    }
}
