/*
 * Drives the ISaGRAF workbench from this tool through static wrappers. It finds the installation
 * from the VMPRODUCTPATH environment variable, loads PROPI.dll and its ini settings (Proload), and
 * starts or reuses one workbench process. PreDownload is the entry point for a download: it stores
 * the resource number, download folder and system in static fields and marks the UI busy.
 * DoPreDownload then cleans old compile output, builds, prepares the download files and packs
 * them, returning a negative code that PreDownloadErrs turns into text. GoodBuild judges success
 * separately from the project's .err file, and WaitWhileReadOnly polls the workbench mode between
 * steps.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using ICSharpCode.SharpZipLib.Semaphore;
using Zalnemex.Utilities;
using Zalnemex.Utilities.Logging;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Framework.Exceptions;
using RtuAdmin.App.Framework.Security;
using RtuAdmin.App.Utilities;

namespace RtuAdmin.App.IsaGrafCs
{
    /// <summary>
    /// Every member is static, so all callers share one workbench process, one RootForm and one set
    /// of pending download parameters.
    /// </summary>
    public class IsaGrafPropi
    {
        /// <summary>
        /// These entry points bind by the module name propi; Proload and IsIsaGrafInstalled first
        /// load PROPI.dll from the ISaGRAF directory with LoadLibrary, so the module is already in
        /// the process before these are called.
        /// </summary>
        [DllImport("propi", EntryPoint = "ProBuildProject")]
        public static extern int ProBuildProject(string psProjectPath);

        [DllImport("propi", EntryPoint = "ProBuildResource")]
        public static extern int ProBuildResource(string psProjectPath, int ldResourceNumber);

        [DllImport("propi", EntryPoint = "ProCloseAllApps")]
        public static extern int ProCloseAllApps();

        [DllImport("propi", EntryPoint = "ProGetLibVersion")]
        public static extern int ProGetLibVersion();

        [DllImport("propi", EntryPoint = "ProGetMode")]
        public static extern int ProGetMode();


        /// <summary>
        /// Imported from prohookenh.dll, a different library from the propi entries.
        /// </summary>
        [DllImport("prohookenh.dll", EntryPoint = "ProHookBeforeBuildResource")]
        public static extern int ProHookBeforeBuildResource(string psProjectPath, int ldResNum);

        /// <summary>
        /// AnsiBStr marshals the path as an ANSI BSTR for this call, while the other string
        /// parameters use default marshaling.
        /// </summary>
        [DllImport("propi", EntryPoint = "ProLoadIniSettings")]
        public static extern int ProLoadIniSettings([MarshalAs(UnmanagedType.AnsiBStr)] string psProjectPath);

        [DllImport("propi", EntryPoint = "ProOpenPOU")]
        public static extern int ProOpenPOU(string psProjectPath, string psConfigName, string psResName,
            string psPouName, string psInstName, string psGoTo);

        [DllImport("propi", EntryPoint = "ProOpenProject")]
        public static extern int ProOpenProject(string psProjectPath, int ldMode, int ldResNum,
            string psResName, string psConfigName);

        /// <summary>
        /// DoPreDownload calls this only after ProPreDownload and after the workbench returns to
        /// read-write mode; a result of 0 or less becomes code -5.
        /// </summary>
        [DllImport("propi", EntryPoint = "ProPostDownload")]
        public static extern int ProPostDownload(int resourceNumber);

        [DllImport("propi", EntryPoint = "ProPreDownload")]
        public static extern int ProPreDownload(int resourceNumber, string path);

        [DllImport("propi", EntryPoint = "ProSaveChanges")]
        public static extern int ProSaveChanges();

        /// <summary>
        /// Used only to preload PROPI.dll by full path; a zero handle means the load failed.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
        private static extern IntPtr LoadLibrary(string lpFileName);

        protected static ILogger StaticLogger { get; private set; }

        /// <summary>
        /// Runs once before the class is first used; the logger it creates serves all static
        /// members.
        /// </summary>
        static IsaGrafPropi()
        {
            IsaGrafProcess = null;
            RootForm = null;
            StaticLogger = CseLogger.GetRootLogger("RtuAdmin.Static.ISaGRAF.Interop");
        }

        /// <summary>
        /// The single workbench process shared by all callers; OpenIsaGraf starts it when null and
        /// replaces it once it has exited.
        /// </summary>
        private static ISaGRAFRunner IsaGrafProcess;

        /// <summary>
        /// Main application form, set from outside. SaveRtu and SetReadOnly do nothing while it is
        /// null, but RootRefresh dereferences it, and so does WaitWhileReadOnly whenever the
        /// workbench reports read-only.
        /// </summary>
        public static Form RootForm;
        /// <summary>
        /// Full path of DPM.exe in the ISaGRAF directory, or null when the directory is null or the
        /// file is missing; File.Exists returns false for null, so both cases end in null.
        /// </summary>
        public static string DpmPath
        {
            get
            {
                string retVal = null;
                string isaGrafDirectory = GetIsaGrafDirectory();
                if (null != isaGrafDirectory)
                    retVal = isaGrafDirectory + "\\DPM.exe";
                if (!File.Exists(retVal))
                    retVal = null;
                return retVal;
            }
        }

        /// <summary>
        /// Version resource of DPM.exe, or null when DpmPath is null.
        /// </summary>
        public static FileVersionInfo DpmVersionInfo
        {
            get
            {
                FileVersionInfo retVal = null;
                string dpmPath = DpmPath;
                if (dpmPath != null)
                    retVal = FileVersionInfo.GetVersionInfo(dpmPath);
                return retVal;
            }
        }

        public static bool AskOpenIsaGraf(IOwningWindow parentView)
        {
            return AskOpenIsaGraf("Opening ISaGRAF", "Save Dictionary and Programs for this RTU?", parentView);
        }

        /// <summary>
        /// Shows an OK/Cancel question on the parent view's dispatcher thread and waits for it,
        /// because Invoke is synchronous. The lambda writes the answer into ok, which is read only
        /// after Invoke returns; only OK gives true.
        /// </summary>
        public static bool AskOpenIsaGraf(string title, string body, IOwningWindow parentView)
        {
            bool ok = false;
            parentView.Dispatcher.Invoke(
                new Action(() => {
                    DialogResult result = MessageBox.Show(parentView, body, title,
                                                          MessageBoxButtons.OKCancel,
                                                          MessageBoxIcon.Question);
                    ok = result == DialogResult.OK;
                })
            );
            return ok;
        }

        /// <summary>
        /// Saves, then closes all workbench windows, but only when IsIsaGrafInstalled finds DPM.exe
        /// and a working PROPI.dll. Exceptions are logged and not rethrown, so callers such as
        /// DoPreDownload carry on.
        /// </summary>
        public static void CloseIsaGraf()
        {
            try
            {
                if (IsIsaGrafInstalled())
                {
                    StaticLogger.Debug("Closing ISaGRAF.");
                    ProSaveChanges();
                    ProCloseAllApps();
                }
            }
            catch (Exception x)
            {
                StaticLogger.ErrorException("Exception closing ISaGRAF.", x);
            }
        }

        /// <summary>
        /// Deletes the top-level files of an existing folder and leaves its subfolders, or creates
        /// the folder when it is missing. A file that cannot be deleted is skipped and the rest are
        /// still tried.
        /// </summary>
        public static void DeleteFilesInDirectory(string Path)
        {
            if (Directory.Exists(Path))
            {
                DirectoryInfo dlInfo = new DirectoryInfo(Path);
                FileInfo[] afInfos = dlInfo.GetFiles();
                foreach (FileInfo fiInfo in afInfos)
                {
                    string sFileLoc = string.Format("{0}\\{1}", Path, fiInfo.Name);
                    try
                    {
                        File.Delete(sFileLoc);
                    }
                    catch (Exception x)
                    {
                        String strTmp = x.Message;
                    }
                }
            }
            else
                Directory.CreateDirectory(Path);
        }

        public static string GetIsaGrafDirectory()
        {
            // With VMPRODUCTPATH set to <root>, this tests <root>\ISaGRAF 5.2\Bin; if that folder
            // is missing, the variable's raw value is returned instead, which is null when the
            // variable is unset.
            string isaGrafPath = Environment.GetEnvironmentVariable("VMPRODUCTPATH") + @"\ISaGRAF 5.2\Bin";
            if (!Directory.Exists(isaGrafPath))
                isaGrafPath = Environment.GetEnvironmentVariable("VMPRODUCTPATH");
            return isaGrafPath;
        }

        /// <summary>
        /// Swaps the trailing Bin folder for Simul, so &lt;root&gt;\ISaGRAF 5.2\Bin becomes
        /// &lt;root&gt;\ISaGRAF 5.2\Simul; a fallback path without that ending is returned
        /// unchanged.
        /// </summary>
        public static string GetIsaGrafInstallationDirectory()
        {
            string strInstallPath = GetIsaGrafDirectory();
            // A null directory is returned as null, for Proload to report.
            if ((strInstallPath != null) && strInstallPath.EndsWith(@"ISaGRAF 5.2\Bin"))
                strInstallPath = strInstallPath.Replace(@"ISaGRAF 5.2\Bin", @"ISaGRAF 5.2\Simul");
            return strInstallPath;
        }

        /// <summary>
        /// Appends ISaGRAF 5.1\Prj to the VMProjectPath variable; when the variable is unset, only
        /// that backslash-led tail remains.
        /// </summary>
        public static string GetIsaGrafProject51Directory()
        {
            string isaGrafPath = GetIsaGrafProjectDirectory() + "\\ISaGRAF 5.1\\Prj";
            return isaGrafPath;
        }

        public static string GetIsaGrafProjectDirectory()
        {
            string isaGrafPath = Environment.GetEnvironmentVariable("VMProjectPath");
            return isaGrafPath;
        }

        /// <summary>
        /// Success is judged only from the project's .err file, named from the upper-cased project
        /// name, in the ISAPROJECT folder. A file that cannot be read is retried up to 20 times,
        /// 250 ms apart, about 5 s in all. A missing or unreadable file leaves errStr empty, which
        /// gives false.
        /// </summary>
        public static bool GoodBuild(IsaGrafSystem isaSys)
        {
            string errStr = "";
            string file = isaSys.GetFolder(IsaFolder.ISAPROJECT) + "\\" + isaSys.ISaGRAF_Project.ToUpper() + ".err";
            if (File.Exists(file))
            {
                bool bRead = false;
                int iTry = 0;
                while (!bRead && (iTry++ < 20))
                    try
                    {
                        errStr = File.ReadAllText(file);
                        bRead = true;
                    }
                    catch (Exception x)
                    {
                        String strTmp = x.Message;
                        Thread.Sleep(250);
                        bRead = false;
                    }
            }

            // Trimmed text shorter than 32 characters counts as failure. Otherwise only the last
            // 30 characters are searched, so text ending in ' 0 error(s), 2 warning(s)' passes,
            // while ' 10 error(s),' fails because a 1 stands before the 0.
            string strOk = " 0 error(s),";

            //remove leading and trailing whitespace
            errStr = errStr.Trim();
            if (errStr.Length < 32)
                return false;
            errStr = errStr.Substring(errStr.Length - 30);
            bool bGoodBuild = errStr.Contains(strOk);
            return bGoodBuild;
        }

        /// <summary>
        /// Returns true only when DPM.exe exists, PROPI.dll in the same directory loads, and
        /// ProGetLibVersion returns non-zero. A missing PROPI.dll leaves tmpVer at 0. Each call
        /// runs LoadLibrary again.
        /// </summary>
        public static bool IsIsaGrafInstalled()
        {
            string strPath = GetIsaGrafDirectory();
            if ((strPath == null) || (strPath.Length == 0))
                return false;

            strPath += "\\DPM.exe";
            int tmpVer = 0;
            string propiPath = GetIsaGrafDirectory() + "\\PROPI.dll";
            if (File.Exists(propiPath))
            {
                IntPtr hmod = LoadLibrary(propiPath);
                if (hmod.ToInt32() != 0)
                    tmpVer = ProGetLibVersion();
            }

            return File.Exists(strPath) && (tmpVer != 0);
        }

        /// <summary>
        /// Reuses the running workbench. When none was started or it has exited, a new one is
        /// started with the system's database path and whitelist scope. Exceptions are logged and
        /// reported as false.
        /// </summary>
        public static bool OpenIsaGraf(IIsaGrafSystem isaSys, IRtuLoader rtuLoader)
        {
            var dbPath = isaSys.DBConnectionPath;
            try
            {
                if (IsaGrafProcess == null)
                    return StartIsaGraf(dbPath, isaSys.WhitelistScope, rtuLoader);
                if (IsaGrafProcess.HasExited)
                {
                    IsaGrafProcess = null;
                    return StartIsaGraf(dbPath, isaSys.WhitelistScope, rtuLoader);
                }
                return true;
            }
            catch (Exception x)
            {
                StaticLogger.ErrorException("Exception while opening ISaGRAF.", x);
                return false;
            }
        }

        /// <summary>
        /// A null loader throws, and a Proload result of 0 or less stops silently. Once the
        /// workbench is open, it waits at most about ten polls for read-write mode and goes on to
        /// ProOpenPOU whatever the wait returns. Exceptions from these steps are swallowed.
        /// </summary>
        public static void OpenProgram(IsaGrafSystem isaSys, string programName, IFileSecurityWhitelist fileSecurityWhitelist, IRtuLoader rtuLoader)
        {
            if (rtuLoader == null)
                throw new RtuAdminException();

            int iResult = Proload();
            if (iResult <= 0)
                return;

            try
            {
                bool ok = OpenIsaGraf(isaSys, rtuLoader);
                if (!ok)
                    return;

                WaitWhileReadOnly(false);
                int ipouResult = ProOpenPOU(isaSys.DBConnectionPath, isaSys.ConfigName, isaSys.ResourceName, programName, "", "");
                if (ipouResult <= 0)
                    return;
            }
            catch (Exception x)
            {
                String strTmp = x.Message;
            }
        }

        /// <summary>
        /// Must be the entry point for DoPreDownload, since it sets the three static fields that
        /// DoPreDownload reads. It returns true only when DoPreDownload is non-negative and
        /// GoodBuild passes. For example, if DoPreDownload returns 1 but the .err file lacks the
        /// zero-error summary, resultStr gets the default 'Error building' text and the result is
        /// false.
        /// </summary>
        public static bool PreDownload(int resourceNo, string downloadPath, IsaGrafSystem isa, ref String resultStr, IRtuLoader rtuLoader)
        {
            _resourceNo = resourceNo;
            _downloadPath = downloadPath;
            _isa = isa;

            //put isa in readonly mode so that no one can change settings
            SetReadOnly(true);
            try
            {
                //actually do pre-download
                int iResult = DoPreDownload(rtuLoader);

                // The .err file is checked even if DoPreDownload failed. A negative code gives its own
                // message and false, even after a clean compile.
                bool bGoodBuild = GoodBuild(isa);
                if (bGoodBuild && (iResult >= 0))
                    resultStr = "Build Successful";
                else
                    resultStr = PreDownloadErrs(iResult);

                return ((iResult < 0) ? false : bGoodBuild);
            }
            finally
            {
                // Cleared on every way out, a throw included, so the UI is not left busy.
                SetReadOnly(false);
            }
        }

        /// <summary>
        /// Maps DoPreDownload's negative codes to messages. Any other value, including 1 after a
        /// failed GoodBuild, gets the default text that points the user to ISaGRAF.
        /// </summary>
        public static String PreDownloadErrs(int errNum)
        {
            switch (errNum)
            {
                case -1: return "ERROR: IsaGraf Not Installed";
                case -2: return "ERROR: Cannot create download directory.";
                case -3: return "ERROR: Cannot open ISaGRAF Workbench";
                case -4: return "An error occurred when attempting to build ISaGRAF project." +
                                "\r\nPlease ensure that an ISaGRAF security dongle is attached to the computer and re-attempt build process." + 
                                "\r\nIf this error persists, please contact your distributor.";
                case -5: return "ERROR: Cannot make ISaGRAF download files";
                case -6: return "ERROR: Cannot save ISaGRAF changes";
                case -7: return "ERROR: Cannot open program for editing";
                case -8: return "ERROR: Cannot compress files";
                default: return "Error building ISaGRAF Project.\r\nOpen ISaGRAF for details";
            }
        }

        /// <summary>
        /// Repaints RootForm on its UI thread through Invoke, which waits for the repaint, then
        /// blocks the caller for 500 ms; this keeps the form drawn during WaitWhileReadOnly's poll
        /// loop.
        /// </summary>
        internal static void RootRefresh()
        {
            RootForm.Invoke(new MethodInvoker(RootForm.Refresh));
            Thread.Sleep(500);
        }

        /// <summary>
        /// Calls a SaveRtu method taking the path on RootForm's runtime type by reflection. Nothing
        /// happens while RootForm is null; if the form's type has no such method, InvokeMember
        /// throws.
        /// </summary>
        public static void SaveRtu(string path)
        {
            if (RootForm != null)
            {
                object[] args = { path };
                Type myType = RootForm.GetType();
                myType.InvokeMember("SaveRtu", BindingFlags.InvokeMethod, null, RootForm, args);
            }
        }

        /// <summary>
        /// Sets RootForm's UiIsBusy property by reflection. Read-only here means the application
        /// UI's busy state, not the workbench mode that WaitWhileReadOnly polls.
        /// </summary>
        internal static void SetReadOnly(bool readOnly)
        {
            if (RootForm != null)
            {
                object[] args = { readOnly };
                Type myType = RootForm.GetType();
                myType.InvokeMember("UiIsBusy", BindingFlags.SetProperty, null, RootForm, args);
            }
        }

        /// <summary>
        /// Starts nothing when DPM.exe is not found. Otherwise the new runner is stored before
        /// Start, so it stays the shared process even if Start returns false.
        /// </summary>
        private static bool StartIsaGraf(string path, IReentrantScope whitelistScope, IRtuLoader rtuLoader)
        {
            if (DpmPath == null)
                return false;

            IsaGrafProcess = new ISaGRAFRunner(path, whitelistScope, rtuLoader, StaticLogger);
            return IsaGrafProcess.Start();
        }

        /// <summary>
        /// Polls about once a second (500 ms in RootRefresh plus 500 ms here) while the mode is
        /// read-only. With forever false it gives up after 10 polls, about 10 s; with forever true
        /// count never grows, so it waits until the mode changes. Returns true only when the final
        /// mode is read-write, so an undefined or any other mode gives false.
        /// </summary>
        public static bool WaitWhileReadOnly(bool forever)
        {
            int mode = ProGetMode();
            int count = 0;

            while ((mode == PHWB_MODE_READ_ONLY) && (count < 10))
            {
                RootRefresh();
                Thread.Sleep(500);
                mode = ProGetMode();
                if (!forever)
                    ++count;
            }
            return (mode == PHWB_MODE_READ_WRITE);
        }

        /// <summary>
        /// Mode values returned by ProGetMode, as WaitWhileReadOnly reads them.
        /// </summary>
        private const int PHWB_MODE_READ_ONLY = 1;
        private const int PHWB_MODE_READ_WRITE = 2;
        public const int PHWB_MODE_UNDEFINED = -1;

        /// <summary>
        /// Pending download parameters, written by PreDownload and read by DoPreDownload.
        /// </summary>
        private static string _downloadPath;
        private static IsaGrafSystem _isa;
        private static int _resourceNo;

        /// <summary>
        /// Runs the download preparation under a lock on the pending system and returns 1 on
        /// success or a negative code for PreDownloadErrs. Old compile output is removed before
        /// Proload's result is checked, so it is cleaned even when loading fails.
        /// </summary>
        private static int DoPreDownload(IRtuLoader rtuLoader)
        {
            lock (_isa)
            {
                bool ok;
                int iResult = Proload();
                string projPath = _isa.GetFolder(IsaFolder.ISAPROJECT);

                RemovePreviouslyCompiledFiles(projPath);

                // Proload must return exactly 1; any other value, an ini failure code included,
                // becomes -1.
                if (iResult != 1)
                    return -1;

                try
                {
                    // A folder that cannot be created gives -2. DeleteFilesInDirectory then
                    // empties the folder, so only fresh output gets archived.
                    if (!Directory.Exists(_downloadPath))
                        Directory.CreateDirectory(_downloadPath);
                }
                catch (Exception x)
                {
                    String strTmp = x.Message;
                    return -2;
                }

                DeleteFilesInDirectory(_downloadPath);

                try
                {
                    bool bOpen = OpenIsaGraf(_isa, rtuLoader);
                    if (!bOpen)
                        return -3;

                    //build it
                    iResult = ProBuildProject(projPath);
                    // A negative build result and a post-build mode other than read-write both
                    // give -4, the message about the security dongle.
                    if (iResult < 0)
                        return -4;

                    if (!WaitWhileReadOnly(true))
                        return -4;

                    // ProPreDownload's result is not checked. ProPostDownload runs only if the
                    // workbench returns to read-write; otherwise retVal stays 0 and the result is
                    // -5.
                    ProPreDownload(_resourceNo, _downloadPath);
                    int retVal = 0;
                    if (WaitWhileReadOnly(true))
                    {
                        retVal = ProPostDownload(_resourceNo);
                        WaitWhileReadOnly(true);
                    }

                    //Close because there is no reason to be open now
                    CloseIsaGraf();

                    if (retVal <= 0)
                        return -5;

                    // Packs the contents of the download folder, under the name isagraf, into that
                    // same folder; a false result gives -8.
                    ok = TarGzip.DoTarGZip(_downloadPath, "isagraf", _downloadPath);
                    if (!ok)
                        return -8;
                }
                catch (Exception x)
                {
                    // Any exception in the open, build, download or archive steps is reported as
                    // -5.
                    String strTmp = x.Message;
                    return -5;
                }
                return 1;
            }
        }

        /// <summary>
        /// Returns 1 when PROPI.dll and the Simul folder's Diamond.ini both load. A missing folder
        /// gives -1 and a message box; any other ProLoadIniSettings result is returned after a
        /// second message box. The boxes have no owner window and block the calling thread until
        /// dismissed.
        /// </summary>
        internal static int Proload()
        {
            string propiPath = GetIsaGrafDirectory() + "\\PROPI.dll";
            // Preloads PROPI.dll by full path so the propi module is present before
            // ProLoadIniSettings is called; the handle is not checked here.
            LoadLibrary(propiPath);

            int retVal = -1;
            string strPath = GetIsaGrafInstallationDirectory();
            if ((strPath == null) || (strPath.Length == 0) || !Directory.Exists(strPath))
            {
                MessageBox.Show("Cannot find IsaGraf installation");
                return -1;
            }

            string iniPath = strPath + "\\Diamond.ini";
            retVal = ProLoadIniSettings(iniPath);

            if (retVal != 1)
                MessageBox.Show("Failed to initialise the system");

            return retVal;
        }

        /// <summary>
        /// Deletes compiler output by file pattern in the project folder, then in each direct
        /// subfolder except SymbolTable and in each of their direct subfolders; nothing deeper is
        /// visited.
        /// </summary>
        private static void RemovePreviouslyCompiledFiles(string BasePath)
        {
            //Delete compile files on the project folder
            FileUtil.DeleteFiles(BasePath, "*.R*");
            FileUtil.DeleteFiles(BasePath, "*.T*");
            FileUtil.DeleteFiles(BasePath, "*.X*");
            FileUtil.DeleteFiles(BasePath, "*.ERR");
            FileUtil.DeleteFiles(BasePath, "*.RXF");
            FileUtil.DeleteFiles(BasePath, "*.PXF");

            string[] arrsfl = Directory.GetDirectories(BasePath);

            foreach (String str in arrsfl)
            {
                // The comparison is case-sensitive, so a folder named symboltable is cleaned like
                // any other.
                if (String.Compare(Path.GetFileName(str), "SymbolTable") != 0)
                {
                    // Delete compile files on folder above the function folder (RESOURCE/PROGRAMS/*.*)  
                    FileUtil.DeleteFiles(str, ".R*");
                    FileUtil.DeleteFiles(str, ".T*");
                    FileUtil.DeleteFiles(str, ".X*");
                    FileUtil.DeleteFiles(str, ".RXF");
                    FileUtil.DeleteFiles(str, ".PXF");

                    // Delete compile files on the function folder (RESOURCE/PROGRAMS/FB/*.*)  
                    string[] arrsfl1 = Directory.GetDirectories(str);
                    foreach (String str1 in arrsfl1)
                    {
                        // *.TXT not used anymore  
                        FileUtil.DeleteFiles(str1, "*.TXT");
                        // New file type 5.2
                        FileUtil.DeleteFiles(str1, "*.CNF");
                        // New file type 5.2  
                        FileUtil.DeleteFiles(str1, "*.*WS");
                        // New file type 5.2  
                        FileUtil.DeleteFiles(str1, "*.*TC");
                        // New file type 5.2  
                        FileUtil.DeleteFiles(str1, "*.*CC");
                        // ANSI C and INTEL Security ASM files 
                        FileUtil.DeleteFiles(str1, "*.C");
                        FileUtil.DeleteFiles(str1, "*.H");
                        // Immediate Code   
                        FileUtil.DeleteFiles(str1, "*._ST");
                        // File MAP  
                        FileUtil.DeleteFiles(str1, "*.MAP");
                        // File ERR  
                        FileUtil.DeleteFiles(str1, "*.ERR");
                        // 5.2   PC version Immediate Code  
                        FileUtil.DeleteFiles(str1, "*.IC");
                        // 5.2    Immediate Code  
                        FileUtil.DeleteFiles(str1, "*.LST");
                        // 5.2    Immediate Code  
                        FileUtil.DeleteFiles(str1, "*.UNC");
                        // ICSP List, source, target files
                        FileUtil.DeleteFiles(str1, "*.ICP");
                        FileUtil.DeleteFiles(str1, "*.ICS");
                        FileUtil.DeleteFiles(str1, "*.ICT");
                        // CEI files
                        FileUtil.DeleteFiles(str1, "*.AIN");
                        FileUtil.DeleteFiles(str1, "*.STP");
                        FileUtil.DeleteFiles(str1, "*.BRW");
                        // 5.2 ansi c file
                        FileUtil.DeleteFiles(str1, "*.RXF");
                        FileUtil.DeleteFiles(str1, "*.PXF");
                        FileUtil.DeleteFiles(str1, "*.FMO");
                    }
                }
            }
        }
    }
}
