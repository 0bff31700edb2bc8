/*
 * Builds the list of files to download to an RTU for one ConfigDownloadMode, covering
 * configuration files, ISaGRAF files, a project zip and an info text file. GetFiles runs all of
 * its work on the RTU's dispatcher and records four success flags. It either fills Files, or sets
 * FileErr from those flags and logs a warning. For config version 1 the collected files are staged
 * into a folder tree and replaced by a single config.tgz through PreTgz, MakeTgz and PostTgz. The
 * listener is notified in every outcome, including an early return when a permission failure has
 * already been shown to the user.
 */
using RtuAdmin.App.Downloading;
using RtuAdmin.App.Downloading.IoC;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Framework.Context;
using RtuAdmin.App.Framework.Controllers;
using RtuAdmin.App.Framework.Exceptions;
using RtuAdmin.App.Framework.ModelLayer.Repositories.Security;
using RtuAdmin.App.RtuManagement;
using RtuAdmin.App.Utilities;
using RtuAdmin.App.Utilities.Backups;
using RtuAdmin.App.Views.Ports;
using RtuAdmin.Users.ViewModels.Dialogs;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Threading;
using ICSharpCode.SharpZipLib.Semaphore;
using NDependencyInjection.interfaces;
using Zalnemex.Utilities;
using Zalnemex.Utilities.Logging;
using RtuAdmin.App.Framework.Synchronisation;
using RtuAdmin.App.Framework.Views;
using RtuAdmin.App.Isagraf;
using RtuAdmin.App.IsaGrafCs;

namespace RtuAdmin.App.Download
{
    public class ConfigDownLoadFiles : IDownloadFilesBuilder
    {
        private readonly IBackupService _backupService;
        /// <summary>
        /// When set, config files are regenerated and ISaGRAF is built before files are collected.
        /// </summary>
        private readonly bool _buildBeforeDownloading;
        private readonly int _configVersion;
        private readonly ICurrentContextService _contextService;
        /// <summary>
        /// The "Downloading" folder under the application's startup path, where the preinstall and
        /// postinstall scripts are taken from.
        /// </summary>
        private readonly string _downloadingDir;
        private readonly Func<ISystemDefinition> _getSystem;
        private readonly ILogger _logger;
        private readonly INavigationController _navigationController;
        private readonly IOwningWindow _parent;
        private readonly PortConfigDialogFactory _portConfigDialogFactory;
        private readonly int _processorId;
        private readonly Rtu _rtu;
        private readonly ISelectByDiscoveryController _selectByDiscoveryController;
        /// <summary>
        /// Decides which file groups are collected; Project collects config, ISaGRAF and a real
        /// project zip, while All collects config and ISaGRAF with an empty zip.
        /// </summary>
        private readonly ConfigDownloadMode _mode = ConfigDownloadMode.All;


        public ConfigDownLoadFiles(ConfigDownloadMode mode, 
                                   bool buildBeforeDownloading, 
                                   Rtu rtu, 
                                   int configVersion, 
                                   PortConfigDialogFactory portConfigDialogFactory, 
                                   ICurrentContextService contextService, 
                                   IBackupService backupService,
                                   IOwningWindow parent,
                                   INavigationController navigationController,
                                   Func<ISystemDefinition> getSystem,
                                   ISelectByDiscoveryController selectByDiscoveryController,
                                   ILogger logger)
        {
            if (rtu == null)
            {
                throw new InvalidOperationException("RTU must be selected to download configuration.");
            }
            _configVersion = configVersion;
            _portConfigDialogFactory = portConfigDialogFactory;
            _contextService = contextService;
            _buildBeforeDownloading = buildBeforeDownloading;
            _rtu = rtu;
            // The processor is captured once here and used for both the config build and the
            // ISaGRAF build.
            _processorId = _rtu.ProcessorId;
            _mode = mode;
            _logger = logger;
            _parent = parent;
            _navigationController = navigationController;
            _getSystem = getSystem;
            _selectByDiscoveryController = selectByDiscoveryController;
            _backupService = backupService;

            _downloadingDir = Path.Combine(System.Windows.Forms.Application.StartupPath, "Downloading");
        }

        public bool Cancelled { get; private set; }
        public Mode DownloadMode
        {
            get { return Mode.RTU; }
        }

        public bool Error { get; private set; }
        public string ErrorMessage { get; private set; }
        public string FileErr { get; private set; }
        public List<DownloadFile> Files { get; private set; }

        public bool ProgressAvailable
        {
            get { return true; }
        }

        /// <summary>
        /// Files stays null unless every flag succeeds, so callers must check FileErr or Files
        /// after OnCompleted.
        /// </summary>
        public void GetFiles(ICompletedListener listener)
        {
            //this needs to go on the GUI thread as there's no certainty that the project is safe to access on the engine thread.
            _rtu.Dispatcher.Invoke(() =>
            {
                var files = new Dictionary<string, string>();
                // The flags are config, ISaGRAF, file list and project zip, in that order, and
                // they index FileErrs; the first two start true so a mode that skips them does not
                // count them as failed.
                var result = new[] {true, true, false, false};
                 Files = null;
                Cancelled = false;
                try
                {
                    using (var whitelistScope = _rtu.GetWhitelistScope())
                    {
                        // File watcher notifications are suspended while files are generated, and
                        // the finally block resumes them.
                        _rtu.Project.FileWatcher.SuspendNotifications();
                        whitelistScope.Enter();
                        if(_mode == ConfigDownloadMode.Config || _mode == ConfigDownloadMode.All || _mode == ConfigDownloadMode.Project)
                        { 
                           // Config files are rebuilt only on request; otherwise the files already
                           // generated for this processor are collected.
                           if(_buildBeforeDownloading)_rtu.CreateConfigFiles(_processorId);
                            result[0] = _rtu.GetRTUConfigFiles(files);
                        }
                        string resultStr = "???";
                        if (_mode == ConfigDownloadMode.ISaGRAF || _mode == ConfigDownloadMode.All || _mode == ConfigDownloadMode.Project)
                        {
                            var r = ActionResult.Success;
                            if (_buildBeforeDownloading)
                            {
                                r = BuildISaGRAF(ref resultStr);
                                // A permission failure has already shown its dialog, so this
                                // returns without building an error message; the finally block
                                // still resumes notifications and completes the listener, leaving
                                // Files null.
                                if ((r == ActionResult.Cancel) && resultStr.Equals("handled"))
                                {
                                    return;
                                }
                            }

                            // Any other cancel marks the whole download as cancelled, which also
                            // stops the file list from being built below.
                            Cancelled = (r == ActionResult.Cancel);

                            if (!Cancelled && r == ActionResult.Success)
                            {
                                result[1] = _rtu.GetISaGRAFConfigFiles(files, _configVersion);
                            }
                            else
                            {
                                result[1] = false;
                            }
                        }
                        // The zip goes under the project's download folder for this RTU, in a
                        // ProjectZip subfolder that is created on demand.
                        var projectZipPath = _rtu.Project.ProjectPath + "\\download\\" + _rtu.Name + "\\ProjectZip\\";
                        if (!Directory.Exists(projectZipPath)) Directory.CreateDirectory(projectZipPath);
                        var zipPath = projectZipPath + "project.zip";
                        if (_mode == ConfigDownloadMode.Project)
                        {
                            result[3] = CreateZippedProject(_rtu, zipPath);
                        }
                        //we need a file no matter what, unless the project zip itself failed
                        if (!result[3] && _mode != ConfigDownloadMode.Project)
                        {
                            // Outside Project mode an empty project.zip is recreated each time, so
                            // the file set always has a zip entry.
                            if (File.Exists(zipPath)) File.Delete(zipPath);
                            var fs = File.Create(zipPath);
                            fs.Close();
                            result[3] = File.Exists(zipPath);
                        }

                        if (result[3])
                        {
                            // In Project mode a failed zip is left out of the set and the flag
                            // stays false, which reports "Error creating project file."
                            files.Add(zipPath, "");
                        }

                        var infoTxtPath = DownloadPackager.MakeInfoTxt(_rtu, _mode);
                        files.Add(infoTxtPath, "");

                        // The file list is built only when both config and ISaGRAF succeeded; a
                        // project zip failure still sets FileErr below even though Files has been
                        // filled.
                        if (!Cancelled && result[0] && result[1])
                        {
                            //make .tgz if necessary
                            if (_configVersion == 1)
                            {
                                // Replaces every collected entry with the single config.tgz path.
                                MakeTgz(files);
                            }

                            Files = new List<DownloadFile>();
                            foreach (var s in files.Keys)
                            {
                                Files.Add(new DownloadFile(s, ""));
                            }
                            // Files holds only paths; the dictionary values, which are empty
                            // strings here, are dropped.
                            result[2] = Files.Count > 0;
                        }
                        FileErr = null;
                        if (ErrorPresent(result))
                        {
                            MakeErrorMessage(result);
                            // Clearing the local dictionary selects the warning branch below; it
                            // does not reset Files.
                            files = null;
                        }
                    }
                    if (files == null)
                    {
                        _logger.Warn(string.Format("Failure in ConfigDownLoadFiles. Config {0}, ISaGRAF {1}, Files {2}, Project {3}",
                                                     result[0] ? "OK" : "Err",
                                                     result[1] ? "OK" : "Err",
                                                     result[2] ? "OK" : "Err",
                                                     result[3] ? "OK" : "Err"));
                    }
                    else
                    {
                        foreach (var s in files.Keys)
                        {
                            _logger.Debug("download file: " + s + " = " + files[s]);
                        }
                    }
                }
                finally
                {
                    // Runs on every path, including the early return and exceptions, so the
                    // listener is always completed.
                    _rtu.Project.FileWatcher.ResumeNotifications();
                    listener.OnCompleted();
                }
            }, CommandQueuePriority.Normal);

        }

        private ActionResult BuildISaGRAF(ref string resultStr)
        {
            try
            {
                // Building needs the UploadConfiguration permission; the builder can set resultStr
                // through the ref argument.
                return _rtu.IsaGraf.Build(true, _processorId, ref resultStr, PermissionID.UploadConfiguration);
            }
            catch (RtuAdminSecurityException)
            {
                // The dialog is queued on the owning window's dispatcher instead of being shown
                // synchronously on this thread.
                _parent.Dispatcher.BeginInvoke(() =>
                new ErrorDialogViewModel(
                        "Unable to download project",
                        "You do not have the required security permission to complete this download.",
                        new[]
                        {
                            "The project needs to be built before it can be downloaded and you do not have the required security permission to perform the build. The project may not have been built since the last change or it may have an unintentional change in this session. \r\nTry restarting the application and then downloading again immediately after reopening the project.",
                            "If the problem persists contact staff who have permission to build the project."
                        }, 
                        _parent,
                        _navigationController,
                        HelpTopics.TheMainScreen_Create).ShowDialog());

                _logger.Warn("Download cancelled as user does not have permission to build the project.");
                // Setting "handled" lets GetFiles tell this cancel apart from an ordinary one and
                // skip its own error reporting.
                resultStr = "handled"; 
                return ActionResult.Cancel;
            }
        }

        private void CreateDirectory(string path)
        {
            // Tries with a 2-second wait, then a 10-second wait, so a folder that appears slowly
            // is accepted; if both time out it logs and throws IOException.
            if (CreateDirectory(path, TimeSpan.FromSeconds(2))) return;
            if (CreateDirectory(path, TimeSpan.FromSeconds(10))) return;
            var msg = string.Format("Error creating folder {0}.", path);
            _logger.Error(msg);
            throw new IOException(msg);
        }

        private static bool CreateDirectory(string path, TimeSpan timeLimit)
        {
            // Creates the folder and then polls every 10 ms until it exists or the time limit
            // passes, returning false on timeout.
            Directory.CreateDirectory(path);
            var sw = new Stopwatch();
            sw.Start();
            while (sw.Elapsed < timeLimit)
            {
                if (Directory.Exists(path)) return true;
                Thread.Sleep(10);
            }
            return false;
        }

        private bool CreateZippedProject(Rtu rtu, string zipPath)
        {
            var retval = true;
            try
            {
                _logger.Debug("Creating file '{0}'", zipPath);
                var parent = FileUtil.GetParent(zipPath);
                // The duplicate is made in a folder named after the project's display name, next
                // to the zip, and any old copy is deleted first.
                var path = parent + "\\" + rtu.Project.ProjectDisplayName;
                FileUtil.DeleteFolder(path);
                // Null listeners and a null loader are passed so that making the copy raises no
                // change or state notifications.
                var targetProject = RtuDuplicator.CreateProject(rtu, path, new NullChangeListener<object>(), 
                                                                _portConfigDialogFactory,
                                                                _contextService,
                                                                _backupService,
                                                                _parent,
                                                                _navigationController,
                                                                _getSystem,
                                                                _selectByDiscoveryController,
                                                                new NullRtuLoader(),
                                                                new NullChangeListener<IProject>(),
                                                                new NullProjectStateListener());
                targetProject.ZipProject(zipPath);
                _logger.Debug("Completed project zip.");

            }
            catch (Exception ex)
            {
                // Any failure is logged and reported as false, which GetFiles turns into the
                // project zip error.
                _logger.ErrorException("Exception while creating zipped project.", ex);
                retval = false;
            }
            return retval;
            
        }

        private string MakeConfigPath()
        {
            // Gives ProjectPath\download\<RTU name>\config and creates both folder levels when
            // they are missing.
            if (_rtu == null || _rtu.Project == null) return null;
            var retval = _rtu.Project.ProjectPath + "\\download\\" + _rtu.Name;
            if (!Directory.Exists(retval)) Directory.CreateDirectory(retval);
            retval += "\\config";
            if (!Directory.Exists(retval))
                Directory.CreateDirectory(retval);
            return retval;
        }

        private void MakeTgz(Dictionary<string, string> files)
        {
            // The staging folder is emptied and the install scripts are copied in before any files
            // are added.
            var configPath = PreTgz();
            var extraPath = configPath + "\\usr";
            string configFolder = null;
            string shareFolder = null;
            // Only the text and zip files go to usr\config, which is skipped in ISaGRAF-only mode;
            // ISaGRAF files go to usr\v2000\app, which is skipped in Config-only mode.
            if (_mode != ConfigDownloadMode.ISaGRAF)
            {
                configFolder = extraPath + "\\config";
                Directory.CreateDirectory(configFolder);
            }
            if (_mode != ConfigDownloadMode.Config)
            {
                shareFolder = extraPath + "\\v2000\\app";
                Directory.CreateDirectory(shareFolder);
            }
            foreach (var localFile in files.Keys)
            {
                var filename = FileUtil.GetFilename(localFile);
                var destFile = localFile;
                // A .txt file, such as the info file, or project.zip is sent to the config folder
                // when that folder exists.
                if (localFile.EndsWith(".txt") || localFile.EndsWith("project.zip"))
                {
                    if (configFolder != null)
                    {
                        destFile = configFolder + "\\" + filename;
                    }
                }
                // Only names of exactly eight characters starting with IS or ID go to the app
                // folder; for example "ID000001" goes there, but "ID0000012" keeps its own path.
                if (filename.StartsWith("IS") || filename.StartsWith("ID"))
                {
                    if (filename.Length == 8)
                    {
                        if (shareFolder != null)
                        {
                            destFile = shareFolder + "\\" + filename;
                        }
                    }
                }
                // A file whose destination stayed its own path is not copied, so it is not
                // included in the archive.
                if (File.Exists(localFile) && localFile != destFile)
                {
                    File.Copy(localFile, destFile, true);
                }
            }
            PostTgz("config.tgz", files);
            foreach (var s in files.Keys)
            {
                _logger.Debug("## " + s + " = " + files[s]);
            }
        }

        private void PostTgz(string tgzFilename, IDictionary<string, string> files)
        {
            var configPath = MakeConfigPath();
            // The archive is written beside the config folder, in ProjectPath\download\<RTU name>.
            var rootPath = FileUtil.GetParent(configPath);
            if (Directory.Exists(configPath))
            {
                TarGzip.DoTarGZip(rootPath, tgzFilename, configPath);
            }
            else
                _logger.Debug("Config Path does not exist! config=" + configPath);
            // The dictionary is cleared and the tgz path added even when there was no config
            // folder to archive.
            files.Clear();
            var tgzFile = rootPath + "\\" + tgzFilename;
            files.Add(tgzFile, "");
        }

        private string PreTgz()
        {
            var configPath = MakeConfigPath();
            if (Directory.Exists(configPath))
            {
                // Clears files left from an earlier download before the folder is set up again.
                FileUtil.EmptyFolder(configPath, true);
            }
            // Throws IOException if the folder still does not exist after both waits.
            CreateDirectory(configPath);
            if (Directory.Exists(configPath))
            {
                var startPreInstallFile = _downloadingDir + "\\preinstall.sh";
                var startPostInstallFile = _downloadingDir + "\\postinstall.sh";
                var destPreInstallFile = configPath + "\\preinstall.sh";
                var destPostInstallFile = configPath + "\\postinstall.sh";
                if (File.Exists(startPreInstallFile))
                {
                    File.Copy(startPreInstallFile, destPreInstallFile, true);
                }
                else
                    _logger.Error("Cannot find file '{0}'", startPreInstallFile);
                if (File.Exists(startPostInstallFile))
                {
                    File.Copy(startPostInstallFile, destPostInstallFile, true);
                }
                else
                    _logger.Error("Cannot find file '{0}'", startPostInstallFile);
            }
            else
            {
                // Logs once, waits 750 ms, then logs again whether the folder exists.
                _logger.Error("Failed to create config folder '{0}'", configPath);
                Thread.Sleep(750);
                _logger.Error("After 2 seconds folder {0}.", Directory.Exists(configPath) ? "exists" : "does not exist");
            }
            return configPath;
        }

        #region error handling

        /// <summary>
        /// Indexed like GetFiles' flags: config, ISaGRAF, file list, project zip.
        /// </summary>
        private static readonly string[] FileErrs = new[]
                                                        {
                                                            "configuration files.",
                                                            "ISaGRAF files. Open ISaGRAF and check for errors.",
                                                            "download files.",
                                                            "project file."
                                                        };

        private bool ErrorPresent(IEnumerable<bool> ok)
        {
            // True when any flag is false.
            return Array.Exists(new List<bool>(ok).ToArray(), t => !t);
        }

        /// <summary>
        /// Returns the index of the only false flag, or -1 when no flag or more than one flag is
        /// false.
        /// </summary>
        private int SingleErrorIndex(IList<bool> ok)
        {
            var index = -1;
            var count = 0;
            for (var i = 0; i < ok.Count; i++)
            {
                if (ok[i])
                    continue;
                index = i;
                count++;
            }
            if (count > 1)
                index = -1;
            return index;
        }

        private void MakeErrorMessage(IList<bool> ok)
        {
            // For example, flags {true, false, true, true} give "Error creating ISaGRAF files.
            // Open ISaGRAF and check for errors."
            var index = SingleErrorIndex(ok);
            if (index >= 0)
            {
                FileErr = string.Format("Error creating {0}", FileErrs[index]);
                return;
            }
            // With several failures each one goes on its own line with its first letter
            // capitalised; for example {false, true, false, false} lists Configuration files,
            // Download files and Project file.
            FileErr = "Error creating:";
            for (var i = 0; i < ok.Count; i++)
            {
                if (!ok[i])
                    FileErr = FileErr + "\r\n  - "
                              + char.ToUpper(FileErrs[i][0]).ToString(CultureInfo.InvariantCulture) + FileErrs[i].Substring(1);
            }
        }

        #endregion
    }
}
