using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using ICSharpCode.SharpZipLib.Semaphore;
using Zalnemex.Utilities;
using RtuAdmin.App.Downloading;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Framework.Security;

namespace RtuAdmin.App.Download
{
    public class DownloadPackager
    {
        /// <summary>
        /// Folder beside the application executable that holds the preinstall.sh and postinstall.sh
        /// scripts that PreTgz copies into each package.
        /// </summary>
        private static readonly string Downloadingdir;
        /// <summary>
        /// Text for the DownloadMode line of info.txt, indexed by the numeric value of
        /// ConfigDownloadMode, so the order of these five entries must follow that enum; a negative
        /// value or one of 5 or more makes MakeInfoTxt throw IndexOutOfRangeException.
        /// </summary>
        private static readonly string[] Modestring;

        static DownloadPackager()
        {
            Downloadingdir = Application.StartupPath + "\\downloading";
            StaticLogger = global::Zalnemex.Utilities.Logging.ZenmezoLogger.GetRootLogger("RtuAdmin.Static.DownloadPackager");
                Modestring = new[] { "Configuration", "Logic", "Configuration and logic", "Configuration, logic and project", "Download without build" };
        }

        private static global::Zalnemex.Utilities.Logging.ILogger StaticLogger { get; set; }

        /// <summary>
        /// Gets the list of ISaGRAF configuration files.
        /// </summary>
        /// <param name="projectPath">The project path.</param>
        /// <param name="rtuName">Name of the RTU.</param>
        /// <param name="files">The files.</param>
        /// <param name="configVersion">0 for null, 1 for v2000  directoy</param>
        /// <returns></returns>
        public static bool GetISaGRAFConfigFiles(string projectPath, string rtuName, Dictionary<string, string> files, int configVersion)
        {
            // Returns true whenever the project\download\RTU\isagraf folder exists, even if
            // nothing was added; a configVersion other than 0 or 1 adds nothing but still returns
            // true.
            string path = projectPath + "\\download\\" + rtuName + "\\isagraf";
            //                    project\download\RTU\

            if (Directory.Exists(path))
            {
                // null root
                string c = path + "\\isagraf.tgz";
                // Version 0 packages only the single isagraf.tgz archive, if present.
                if (configVersion == 0)
                {
                    if (File.Exists(c))
                    {
                        files.Add(c, "");
                    }
                }
                else if (configVersion == 1)
                {
                    // v2000 directory
                    if (File.Exists(c))
                    {
                        // Version 1 removes any isagraf.tgz so that only the individual files are
                        // sent.
                        File.Delete(c);
                    }
                    foreach (string filename in Directory.GetFiles(path))
                    {
                        string fn = FileUtil.GetFilename(filename);
                        // Only names exactly eight characters long, as FileUtil.GetFilename
                        // returns them, are added; Dictionary.Add throws ArgumentException if a
                        // path is already in files.
                        if (fn.Length == 8)
                            files.Add(filename, "");
                    }
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Adds the four text config files from the brand's RTU folder under project\download\RTU
        /// only when all four exist; if any one is missing, none is added and false is returned.
        /// The folder is created when absent, so a first run leaves an empty folder and returns
        /// false.
        /// </summary>
        public static bool GetRTUConfigFiles(string projectPath, string rtuName, Dictionary<string, string> files)
        {
            string projPath = Path.Combine(projectPath, "download");
            projPath = Path.Combine(projPath, rtuName);
            projPath = Path.Combine(projPath, ToolboxApplication.Brand.RtuFolder);
            string rtu     = Path.Combine(projPath, "rtu.txt");     // new style config files
            string routes  = Path.Combine(projPath, "routes.txt");
            string termrt  = Path.Combine(projPath, "termservroute.txt");
            string protocol= Path.Combine(projPath, "protocols.txt");

            if (!Directory.Exists(projPath))
            {
                Directory.CreateDirectory(projPath);
            }

            bool goodToGo = false;
            if (Directory.Exists(projPath))
            {
                if (File.Exists(rtu) && File.Exists(routes) && File.Exists(termrt) && File.Exists(protocol))
                {
                    files.Add(rtu,     "");
                    files.Add(routes,  "");
                    files.Add(termrt,  "");
                    files.Add(protocol, "");
                    goodToGo = true;
                }
            }
            return goodToGo;
        }

        /// <summary>
        /// Make a download file (config.tgz).
        /// These are essentially the download folders in the project, packaged up for download).
        /// </summary>
        /// <param name="rtu">The RTU.</param>
        /// <param name="mode">The mode.</param>
        /// <returns></returns>
        public static string MakeConfigTgz(Rtu rtu, ConfigDownloadMode mode)
        {
            // The scope is entered before any file work and is disposed by the using block when
            // the method returns or throws.
            using (IReentrantScope scope = rtu.GetWhitelistScope())
            {
                scope.Enter();

                // Precompiling steps
                //--------------------
                string projPath = rtu.Project.ProjectPath;
                string name = rtu.Name;
                // PreTgz wipes and recreates download\RTU\config; everything packaged below is
                // placed under its usr subfolder.
                string dlConfigPath = PreTgz(projPath, name);
                string rootDir = dlConfigPath + "\\usr";

                string dlRtuPath    = null;
                string isagrafPath  = null;
                Dictionary<string, string> files = new Dictionary<string, string>();

                // Every mode except LogicOnly writes a fresh info.txt and gathers the RTU config
                // text files; their destination usr\config is created only in these modes, so
                // dlRtuPath stays null otherwise.
                if (mode != ConfigDownloadMode.LogicOnly)
                {
                    string infoTxt = MakeInfoTxt(rtu, mode);
                    files.Add(infoTxt, "");

                    GetRTUConfigFiles(projPath, name, files);
                    dlRtuPath = rootDir + "\\config";
                    Directory.CreateDirectory(dlRtuPath);
                }

                // Every mode except ConfigOnly gathers the ISaGRAF files with version 1, which
                // also deletes isagraf.tgz, and prepares usr\v2000\app.
                if (mode != ConfigDownloadMode.ConfigOnly)
                {
                    // Get ISaGRAF v2000 configuration files
                    GetISaGRAFConfigFiles(projPath, name, files, 1);
                    isagrafPath = rootDir + "\\v2000\\app";
                    Directory.CreateDirectory(isagrafPath);
                }

                // Copy files to install directory
                foreach (string s in files.Keys)
                {
                    string filename = FileUtil.GetFilename(s);
                    // Each source keeps destpath equal to itself unless a rule below matches; such
                    // files then fail the s != destpath test and are not copied.
                    string destpath = s;
                    // .txt files, info.txt among them, and project.zip go to usr\config when that
                    // folder was prepared.
                    if (s.EndsWith(".txt") || s.EndsWith("project.zip"))
                    {
                        if (dlRtuPath != null)
                        {
                            destpath = dlRtuPath + "\\" + filename;
                        }
                    }
                    // Names of eight characters starting with IS or ID go to usr\v2000\app;
                    // because this rule is checked second, it wins when a file also matched the
                    // .txt rule.
                    if (filename.StartsWith("IS") || filename.StartsWith("ID"))
                    {
                        if (filename.Length == 8)
                        {
                            if (isagrafPath != null)
                            {
                                destpath = isagrafPath + "\\" + filename;
                            }
                        }
                    }
                    if (File.Exists(s))
                    {
                        if (s != destpath)
                        {
                            // Overwrites any file of the same name already placed in the package.
                            File.Copy(s, destpath, true);
                        }
                    }
                }

                // PostTgz compresses the config folder and returns the path
                // download\RTU\config.tgz.
                string configTgzFullFilename = PostTgz(projPath, name, "config.tgz");
                return configTgzFullFilename;
            }
        }

        /// <summary>
        /// Writes download\RTU\info.txt, overwriting any earlier one, from the RTU's own info text
        /// followed by a CRLF-delimited DownloadMode line taken from Modestring, and returns the
        /// file's path.
        /// </summary>
        public static string MakeInfoTxt(Rtu rtu, ConfigDownloadMode mode)
        {
            string infoTxt = rtu.Project.ProjectPath + "\\download\\" + rtu.Name + "\\info.txt";

            string infoTxtString = (rtu.CreateInfoText());

            infoTxtString += "\r\nDownloadMode=" + Modestring[(int)mode] + "\r\n";
            File.WriteAllText(infoTxt, infoTxtString);
            return infoTxt;
        }

        /// <summary>
        /// Makes the configuration path.
        /// This is a folder that NEW projects will download UP to the RTU via FTP. They essentially contain all your configuration data.
        /// </summary>
        /// <param name="projectPath">The project path.</param>
        /// <param name="rtuName">Name of the RTU.</param>
        /// <returns></returns>
        private static string MakeConfigPath(string projectPath, string rtuName)
        {
            // Returns null and creates nothing when projectPath is null; otherwise it makes sure
            // download\RTU and download\RTU\config both exist and returns the latter.
            string configPath = null;

            if (projectPath != null)
            {
                configPath = projectPath + "\\download\\" + rtuName;  // \config.zip  just this level

                // Create directory if it does not already exist.
                if (!Directory.Exists(configPath))
                {
                    Directory.CreateDirectory(configPath);
                }

                configPath += "\\config";

                // Create directory if it does not already exist.
                if (!Directory.Exists(configPath))
                {
                    Directory.CreateDirectory(configPath);
                }
            }

            return configPath;
        }

        /// <summary>
        /// Passes the RTU folder, the archive name and the config folder to TarGzip.DoTarGZip and
        /// returns the RTU folder joined with tgzFilename; for RTU1 and config.tgz this is
        /// project\download\RTU1\config.tgz.
        /// </summary>
        private static string PostTgz(string projectPath, string rtuName, string tgzFilename)
        {
            // a) Create final compressed TAR.GZ file and move up one folder
            //         downloadDirectory\RtuName\config.tgz

            // a)
            string configPath = MakeConfigPath(projectPath, rtuName);
            // MakeConfigPath recreates the config folder if it was missing, so the Exists test
            // below normally passes.
            string path = Path.GetDirectoryName(configPath);
            string downloadDirectory = FileUtil.GetParent(configPath);
            if (Directory.Exists(configPath))
            {
                TarGzip.DoTarGZip(path, tgzFilename, configPath);
            }

            // The path is returned without checking that the archive was written.
            string configTgzFullFilename = path + "\\" + tgzFilename;
            return configTgzFullFilename;
        }

        /// <summary>
        /// Pretgzes the specified project path.
        /// </summary>
        /// <param name="projectPath">The project path.</param>
        /// <param name="rtuName">Name of the RTU.</param>
        /// <returns></returns>
        private static string PreTgz(string projectPath, string rtuName)
        {
            string configPath = MakeConfigPath(projectPath, rtuName);

            // a) Prepare: delete old compression folder
            if (Directory.Exists(configPath))
            {
                try
                {
                    // Renaming to a unique path first frees the config name at once, so if the
                    // delete then fails, the leftovers sit under the temporary name and the new
                    // config folder still starts empty; if the move itself fails, the old folder
                    // stays and CreateDirectory below keeps its contents.
                    string tempDir = FileUtil.UniquePath(configPath);
                    Directory.Move(configPath, tempDir);
                    Directory.Delete(tempDir, true);
                }
                catch (Exception ex)
                {
                    // Failures are logged and not rethrown, so packaging carries on.
                    StaticLogger.ErrorException("Exception during pre-compress stage.", ex);
                }
            }

            // b) Create precompression directory DownloadDirectory\RtuName\config\
            Directory.CreateDirectory(configPath);

            // Copy packager's pre/post scripts over
            if (Directory.Exists(configPath))
            {
                string s = Downloadingdir + "\\preinstall.sh";
                string p = Downloadingdir + "\\postinstall.sh";
                string s2 = configPath + "\\preinstall.sh";
                string p2 = configPath + "\\postinstall.sh";

                // Each script is optional; when present, it overwrites any copy already in the
                // config folder.
                if (File.Exists(s))
                {
                    File.Copy(s, s2, true);
                }

                if (File.Exists(p))
                {
                    File.Copy(p, p2, true);
                }
            }

            return configPath;
        }
    }
}
