/*
 * Declares the paths, project identity and folder lookup for the controller project on disk, along
 * with the IsaFolder levels that GetFolder accepts.
 */
using RtuAdmin.App.Framework;
using RtuAdmin.App.Framework.Security;

namespace RtuAdmin.App.IsaGrafCs
{
    /// <summary>
    /// Paths and project identity for the controller project on disk.
    /// </summary>
    public interface IIsaGrafSystem
    {
        string DBConnectionPath { get; }
        string DownloadIsagrafPath { get; }
        string DownloadPath { get; }
        string DownloadRtuPath { get; }
        string IsaProjectPath { get; }
        string ProjectName { get; set; }
        string RtuName { get; set; }
        string RtuPath { get; }
        IReentrantScope WhitelistScope { get; }

        string GetNewIsaGRAFProjectFolderName(RedundancyLevel redundancyLevel);

        void Initialize(object project, string projectName, string rtuName, string isaGrafProjectName);

        string GetFolder(IsaFolder level);
    }
}
namespace RtuAdmin.App.IsaGrafCs
{
    /// <summary>
    /// The folder levels that GetFolder can resolve.
    /// </summary>
    public enum IsaFolder
    {
        /// <summary>
        /// With no explicit values, BASE through RES take 0 to 6 in order.
        /// </summary>
        BASE,
        TBPROJECT,
        ISAGRAF,
        RTU,
        ISAPROJECT,
        CONFIG,
        RES,
        /// <summary>
        /// The aliases reuse those seven values, so alias names compare equal to their base
        /// members, and ToString on a shared value can give any of its names.
        /// </summary>
        RootFolder = TBPROJECT,
        ProjectPath = TBPROJECT,
        RtuTempPath = ISAGRAF,
        RtuFiles = RTU,
        RtuProject = RTU,
        RtuPath = ISAPROJECT,
        PdxFiles = ISAPROJECT,
        ProjectFolder = ISAPROJECT
    }
}
