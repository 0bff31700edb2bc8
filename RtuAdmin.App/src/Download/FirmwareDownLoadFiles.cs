/*
 * Lets the user pick a firmware archive and prepares it in the download\firmware folder under the
 * given root, exposing the result as a list of DownloadFile entries. GetFiles empties that folder,
 * shows a file dialog on the owning window's dispatcher and passes an existing chosen file to
 * PrepareFiles. PrepareFiles extracts the archive and picks a layout: a manifest-driven package
 * when manifest.txt is present, otherwise the original archive copied back in according to its
 * revision number. Files being null means nothing was prepared, and an empty list means an invalid
 * archive. The listener is notified in every outcome through a finally block.
 */
using ICSharpCode.SharpZipLib.Semaphore;
using Zalnemex.Utilities;
using Zalnemex.Utilities.Logging;
using RtuAdmin.App.Downloading;
using RtuAdmin.App.Downloading.Exceptions;
using RtuAdmin.App.Downloading.IoC;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Properties;
using RtuAdmin.App.RtuManagement;
using RtuAdmin.App.Utilities;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

namespace RtuAdmin.App.Download
{
    public class FirmwareDownLoadFiles : IDownloadFilesBuilder
    {
        private readonly ILogger _logger;
        private readonly string _modeText;
        private readonly IOwningWindow _parent;

        public FirmwareDownLoadFiles(ILogger logger, string modeText, string rootFolder, IOwningWindow parent)
        {
            // The trailing backslash matters, since later paths are built by appending a file name
            // straight onto this folder.
            FirmwareFolder = Path.Combine(rootFolder, @"download\firmware\");
            _modeText = modeText;
            _parent = parent;
            _logger = logger;
        }

        /// <summary>
        /// Null means PrepareFiles did not run during the last GetFiles call, for example because
        /// the dialog was dismissed or the chosen file no longer existed.
        /// </summary>
        public bool Cancelled => Files == null;

        public Mode DownloadMode => Mode.Firmware;

        public bool Error { get; private set; }

        public string ErrorMessage { get; private set; }

        public string FileErr { get; private set; }

        public List<DownloadFile> Files { get; private set; }

        /// <summary>
        /// Set true when a manifest is found or a correction is applied to a file, and false after
        /// a plain extraction with neither.
        /// </summary>
        public bool ProgressAvailable { get; private set; }

        private string FirmwareFolder { get; set; }

        public void GetFiles(ICompletedListener listener)
        {
            try
            {
                // This reset keeps a previous selection from affecting this call's outcome checks.
                Files = null;
                FileUtil.EmptyFolder(FirmwareFolder, true);
                
                var filePath = Properties.Settings.Default.PreviousFirmwarePath;
                // A saved folder that is empty or no longer exists falls back to the user's
                // Personal folder.
                if (string.IsNullOrEmpty(filePath) || !Directory.Exists(filePath))
                {
                    filePath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
                }
                
                var dialogResult = DialogResult.None;
                var fileName = string.Empty;
                // The dialog is created and shown on the owning window's dispatcher, and its
                // result and file name are copied out through the captured locals.
                _parent.Dispatcher.Invoke(() =>
                {
                    var fileDialog = new OpenFileDialog
                    {
                        Title = "Select " + _modeText.ToLower() + " file",
                        Filter = _modeText + "  (*.tgz)|*.tgz|All files (*.*)|*.*",
                        FilterIndex = 1,
                        InitialDirectory = filePath
                    };
                    dialogResult = fileDialog.ShowDialog(ToolboxApplication.RootForm);
                    fileName = fileDialog.FileName;
                });


                // A cancelled dialog or a path that does not exist skips PrepareFiles, leaving
                // Files null.
                if (dialogResult == DialogResult.OK)
                {
                    var validateFilename = fileName;
                    if (File.Exists(validateFilename))
                    {
                        PrepareFiles(validateFilename);
                    }
                }

                if (Files == null)
                {
                    Error = true;
                    ErrorMessage = "No files selected for download.";
                }
                else if (Files.Count == 0)
                {
                    Error = true;
                    ErrorMessage = "Specified file is not a valid compressed firmware file!";
                    // This return skips the warning below, but the finally block still notifies
                    // the listener.
                    return;
                }
                else
                {
                    Error = false;
                }

                if (Error)
                {
                    _logger.Warn(ErrorMessage);
                }
            }
            finally
            {
                // This also runs when an exception, such as the manifest format error, leaves the
                // method.
                listener.OnCompleted();
            }
        }

        private void ApplyCorrections(string filename)
        {
            // Only files the correction strategy accepts are changed; each is read, corrected and
            // written back to the same path.
            var correctionStrategy = new Fw2127UpTo2902CorrectionStrategy(new FirmwarePackageFilenameParser(), _logger);
            if (correctionStrategy.CanHandle(filename))
            {
                var path = Path.Combine(FirmwareFolder, filename);
                var contentsIn = File.ReadAllBytes(path);
                var contentsOut = correctionStrategy.Correct(filename, contentsIn);
                File.WriteAllBytes(path, contentsOut);
                ProgressAvailable = true;
            }
        }

        private void BuildNewStylePackage()
        {
            // Each manifest line has the form file or file#description, and blank lines are
            // skipped.
            var files = File.ReadAllLines(FirmwareFolder + @"manifest.txt");
            foreach (var fileInManifest in files)
            {
                if (!string.IsNullOrEmpty(fileInManifest))
                {
                    var fileAndDescription = fileInManifest.Split('#');
                    // For example, "app.tgz#Main app" gives file app.tgz with description "Main
                    // app", while "a#b#c" splits into three parts and throws.
                    if (fileAndDescription.Length > 2)
                    {
                        throw new RtuAdminDownloaderException("Manifest file format error");
                    }

                    var file = fileAndDescription[0].Trim();
                    var description = fileAndDescription.Length == 2 ? fileAndDescription[1] : "";
                    ApplyCorrections(file);
                    // Entries keep the file names as written in the manifest, whereas the
                    // old-style layout stores the full copied path.
                    Files.Add(new DownloadFile(file, description));
                }
            }
        }

        private string BuildOldPost2127Package(string firmwareFilePath, int fwRevNumber)
        {
            _logger.Info("Building firmware rev {0} file for download.", fwRevNumber);
            // For revision 2500 the copy is named fw2500_1.tgz.
            var filename = $"fw{fwRevNumber}_1.tgz";
            var tarPath = FirmwareFolder + filename;
            File.Copy(firmwareFilePath, tarPath);
            ApplyCorrections(filename);
            return tarPath;
        }

        private string BuildPre2127Package(string firmwareFilePath)
        {
            _logger.Info("Building pre firmware rev 2127 file for download.");
            var filename = Path.GetFileName(firmwareFilePath);
            var tarPath = FirmwareFolder + filename;
            File.Copy(firmwareFilePath, tarPath);
            return tarPath;
        }

        private void PrepareFiles(string firmwareFilePath)
        {
            _logger.Info("User has selected file '{0}' for firmware download.", firmwareFilePath);
            // The list is created before extraction, so a later failure leaves it empty, and
            // GetFiles then reports an invalid firmware file.
            Files = new List<DownloadFile>();

            // The folder of the selected file becomes the next default folder.
            var filePath = Path.GetDirectoryName(firmwareFilePath);
            Properties.Settings.Default.PreviousFirmwarePath = filePath;

            // When extraction fails, control skips to the FileErr message at the end and the list
            // stays empty.
            if (TarGzip.DoUntarGZip(firmwareFilePath, FirmwareFolder))
            {
                ProgressAvailable = false;
                var namesOfFiles = Directory.GetFiles(FirmwareFolder);
                foreach (var fileName in namesOfFiles)
                {
                    if (fileName.EndsWith("manifest.txt"))
                    {
                        ProgressAvailable = true;
                        break;
                    }
                }

                if (ProgressAvailable)
                {
                    BuildNewStylePackage();
                }
                else
                {
                    // The revision is read before the folder is emptied, because the revision file
                    // is part of the extracted contents.
                    var fwRevNumber = ReadFwRevNumberFromFile();
                    FileUtil.EmptyFolder(FirmwareFolder);
                    // A missing or unreadable revision file yields 0, so the archive is treated as
                    // pre-2127 and keeps its original name; 2127 and above are renamed and
                    // corrected.
                    var tarPath = fwRevNumber >= 2127 ? BuildOldPost2127Package(firmwareFilePath, fwRevNumber) : BuildPre2127Package(firmwareFilePath);
                    var downloadFile = new DownloadFile(tarPath, "Application files");
                    Files.Add(downloadFile);

                }
                return;
            }
            FileErr = "Error building files for download.";
            _logger.Error("Problem unzipping file '{0}'.", firmwareFilePath);
         }

        private int ReadFwRevNumberFromFile()
        {
            var fwRevNumber = 0;
            var fwFile = Path.Combine(FirmwareFolder, @"usr\kingfisher\etc\firmware");
            if (File.Exists(fwFile))
            {
                var fwVersion = File.ReadAllText(fwFile).Trim();
                // If parsing fails, fwRevNumber is left at 0.
                int.TryParse(fwVersion, out fwRevNumber);
                _logger.Debug("Downloading firmware version {0}.", fwVersion);
            }
            return fwRevNumber;
        }
    }
}
