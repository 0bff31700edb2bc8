/*
 * Function codes numbered implicitly, from WindowsXp as 0 to SysConfigRedundancy as 25. Inserting
 * or reordering a member shifts every later value, so any stored numbers would then name different
 * codes.
 */
namespace RtuAdmin.App.Framework
{
    public enum ReqFuncCode
    {
        WindowsXp,
        Windows8,
        AppDistribution,
        DownloadConfig,
        DownloadFirmware,
        DownloadLogic,
        DownloadProject,
        DiagnosticsCapture,
        OnlineDiscovery,
        OnlineDiagnostics,
        OnlineEventLog,
        OnlineModuleStatus,
        OnlineRtuStatus,
        OnlineRtuRtc,
        OnlineUploadConfig,
        ProjectPersistence,
        ProjectCreate,
        SupportContextHelp,
        SupportDiagnostics,
        SupportHelp,
        SysConfigExport,
        SysConfigImport,
        SysConfigMaps,
        SysConfigDictionary,
        SysConfigIsaGraf,
        SysConfigRedundancy
    }
}
