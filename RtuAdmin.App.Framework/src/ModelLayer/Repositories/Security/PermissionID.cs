/*
 * Maps many feature-specific permission names onto one of five values: None (0), three real
 * permissions (1 to 3) and NoneRequired. Since aliases share their base value, they compare equal
 * to it, and Enum.ToString or Enum.GetName on such a value may return any name sharing it.
 */
namespace RtuAdmin.App.Framework.ModelLayer.Repositories.Security
{
    public enum PermissionID
    {
        /// <summary>
        /// Zero is the default for an unset PermissionID field, so an uninitialised value reads as
        /// None.
        /// </summary>
        None = 0,
        ManageUsers = 1,
        Configure = 2,
        Download = 3,
        /// <summary>
        /// Set to int.MaxValue so it stays apart from every real permission id.
        /// </summary>
        NoneRequired = int.MaxValue,
        /// <summary>
        /// Each alias equals its base; for example, EditData and Configure are both 2, so a check
        /// on either passes or fails together.
        /// </summary>
        AccessSecurityPolicy = ManageUsers,
        AddModifyUser = ManageUsers,
        AdministerUsers = ManageUsers,
        CreateTordevikUser = ManageUsers,
        UserAdministration = ManageUsers,
        KnownContacts = ManageUsers,
        Administration = Configure,
        AddFTA = Configure,
        CanAlterControllerConfig = Configure,
        DDM_EquipmentConfigModify = Configure,
        DEVICE_Create = Configure,
        DEVICE_Modify = Configure,
        DictionaryEdit = Configure,
        EDIT_COMMS_DATA = Configure,
        EditConfiguration = Configure,
        EditData = Configure,
        EditProject = Configure,
        EditRTUConfig = Configure,
        EditRTUControlConfig = Configure,
        EditRtuProperties = Configure,
        Modify = Configure,
        ModifyConfiguration = Configure,
        ModifySettings = Configure,
        RtuConfigAndUpload = Configure,
        RtuEditing = Configure,
        SaveProject = Configure,
        UnlockConfiguration = Configure,
        Write = Configure,
        /// <summary>
        /// These six aliases all resolve to Download (3).
        /// </summary>
        ControlWrite = Download,
        DDM_EquipmentConfigDownload = Download,
        RtuWrite = Download,
        rtu_downloads = Download,
        UploadConfiguration = Download,
        ToolboxCaptureAccess = Download
    }
}
