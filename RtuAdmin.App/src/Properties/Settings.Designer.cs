namespace RtuAdmin.App.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "11.0.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        private void SettingChangingEventHandler(object sender, global::System.Configuration.SettingChangingEventArgs e) {
        }
        
        private void SettingsSavingEventHandler(object sender, global::System.ComponentModel.CancelEventArgs e) {
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string RecentlyOpenedProjects {
            get {
                return ((string)(this["RecentlyOpenedProjects"]));
            }
            set {
                this["RecentlyOpenedProjects"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int LastRTUType {
            get {
                return ((int)(this["LastRTUType"]));
            }
            set {
                this["LastRTUType"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Normal")]
        public global::System.Windows.Forms.FormWindowState WindowsState {
            get {
                return ((global::System.Windows.Forms.FormWindowState)(this["WindowsState"]));
            }
            set {
                this["WindowsState"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("-9999, -9999")]
        public global::System.Drawing.Point WindowLocation {
            get {
                return ((global::System.Drawing.Point)(this["WindowLocation"]));
            }
            set {
                this["WindowLocation"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("-9999, -9999")]
        public global::System.Drawing.Size WindowSize {
            get {
                return ((global::System.Drawing.Size)(this["WindowSize"]));
            }
            set {
                this["WindowSize"] = value;
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string PreviousProjectPath {
            get {
                return ((string)(this["PreviousProjectPath"]));
            }
            set {
                this["PreviousProjectPath"] = value;
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string PreviousFirmwarePath {
            get {
                return ((string)(this["PreviousFirmwarePath"]));
            }
            set {
                this["PreviousFirmwarePath"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("192.168.0.1")]
        public string PreviousRtuIpAddress {
            get {
                return ((string)(this["PreviousRtuIpAddress"]));
            }
            set {
                this["PreviousRtuIpAddress"] = value;
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string MC30FirmwarePath {
            get {
                return ((string)(this["MC30FirmwarePath"]));
            }
            set {
                this["MC30FirmwarePath"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("COM1")]
        public string MC30SerialPort {
            get {
                return ((string)(this["MC30SerialPort"]));
            }
            set {
                this["MC30SerialPort"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string PreviousExcelPath {
            get {
                return ((string)(this["PreviousExcelPath"]));
            }
            set {
                this["PreviousExcelPath"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string PreviousFilePath {
            get {
                return ((string)(this["PreviousFilePath"]));
            }
            set {
                this["PreviousFilePath"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("COM1")]
        public string PreviousRtuComPort {
            get {
                return ((string)(this["PreviousRtuComPort"]));
            }
            set {
                this["PreviousRtuComPort"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("57600")]
        public int PreviousRtuComSpeed {
            get {
                return ((int)(this["PreviousRtuComSpeed"]));
            }
            set {
                this["PreviousRtuComSpeed"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("2")]
        public int EventsSortRowIndex {
            get {
                return ((int)(this["EventsSortRowIndex"]));
            }
            set {
                this["EventsSortRowIndex"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1")]
        public int EventSortDirection {
            get {
                return ((int)(this["EventSortDirection"]));
            }
            set {
                this["EventSortDirection"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("65535")]
        public string RtuStatisticsRtus {
            get {
                return ((string)(this["RtuStatisticsRtus"]));
            }
            set {
                this["RtuStatisticsRtus"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string CaptureExportPath {
            get {
                return ((string)(this["CaptureExportPath"]));
            }
            set {
                this["CaptureExportPath"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("100")]
        public int CaptureNumNewest {
            get {
                return ((int)(this["CaptureNumNewest"]));
            }
            set {
                this["CaptureNumNewest"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool CaptureFileEnabled {
            get {
                return ((bool)(this["CaptureFileEnabled"]));
            }
            set {
                this["CaptureFileEnabled"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string CaptureFileDirectory {
            get {
                return ((string)(this["CaptureFileDirectory"]));
            }
            set {
                this["CaptureFileDirectory"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int CaptureFileTimeMode {
            get {
                return ((int)(this["CaptureFileTimeMode"]));
            }
            set {
                this["CaptureFileTimeMode"] = value;
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("60")]
        public int CaptureFileMinutes {
            get {
                return ((int)(this["CaptureFileMinutes"]));
            }
            set {
                this["CaptureFileMinutes"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1")]
        public int CaptureFileHours {
            get {
                return ((int)(this["CaptureFileHours"]));
            }
            set {
                this["CaptureFileHours"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool CaptureFileKeepAll {
            get {
                return ((bool)(this["CaptureFileKeepAll"]));
            }
            set {
                this["CaptureFileKeepAll"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("10")]
        public int CaptureFileKeepNumFiles {
            get {
                return ((int)(this["CaptureFileKeepNumFiles"]));
            }
            set {
                this["CaptureFileKeepNumFiles"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("-1")]
        public int MapType {
            get {
                return ((int)(this["MapType"]));
            }
            set {
                this["MapType"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool UseTcp {
            get {
                return ((bool)(this["UseTcp"]));
            }
            set {
                this["UseTcp"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int ExcelImportMode {
            get {
                return ((int)(this["ExcelImportMode"]));
            }
            set {
                this["ExcelImportMode"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("4068")]
        public int CaptureColumns {
            get {
                return ((int)(this["CaptureColumns"]));
            }
            set {
                this["CaptureColumns"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("4")]
        public int CaptureMessageFormatMode {
            get {
                return ((int)(this["CaptureMessageFormatMode"]));
            }
            set {
                this["CaptureMessageFormatMode"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("16")]
        public int CaptureBytesPerLine {
            get {
                return ((int)(this["CaptureBytesPerLine"]));
            }
            set {
                this["CaptureBytesPerLine"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("4")]
        public int CaptureHexSpacing {
            get {
                return ((int)(this["CaptureHexSpacing"]));
            }
            set {
                this["CaptureHexSpacing"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("8")]
        public int CaptureAlphaSpacing {
            get {
                return ((int)(this["CaptureAlphaSpacing"]));
            }
            set {
                this["CaptureAlphaSpacing"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool CaptureUseHexSpacing {
            get {
                return ((bool)(this["CaptureUseHexSpacing"]));
            }
            set {
                this["CaptureUseHexSpacing"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int CaptureOffsetFormat {
            get {
                return ((int)(this["CaptureOffsetFormat"]));
            }
            set {
                this["CaptureOffsetFormat"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool CaptureShowAllRawDataLines {
            get {
                return ((bool)(this["CaptureShowAllRawDataLines"]));
            }
            set {
                this["CaptureShowAllRawDataLines"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("5")]
        public int CapturePaddingLeftRight {
            get {
                return ((int)(this["CapturePaddingLeftRight"]));
            }
            set {
                this["CapturePaddingLeftRight"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int CapturePaddingTopBottom {
            get {
                return ((int)(this["CapturePaddingTopBottom"]));
            }
            set {
                this["CapturePaddingTopBottom"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool CaptureLowercaseHex {
            get {
                return ((bool)(this["CaptureLowercaseHex"]));
            }
            set {
                this["CaptureLowercaseHex"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string PreviousBuildAndExportPath {
            get {
                return ((string)(this["PreviousBuildAndExportPath"]));
            }
            set {
                this["PreviousBuildAndExportPath"] = value;
            }
        }
    }
}
