/*
 * Describes one ISaGRAF project of an RTU and derives all of its folders from a host project
 * object. The host's ProjectPath property, read by reflection, is the root; every other path is a
 * string built from it on each read, so the paths always follow the current names. Initialize sets
 * the names, picks an existing project folder when none is given, and points the whitelist scope
 * at the folder holding the project database. Callers such as IsaGrafPropi use DBConnectionPath,
 * GetFolder and WhitelistScope.
 */
using System;
using System.IO;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Framework.Exceptions;
using RtuAdmin.App.Framework.Security;

using System.Reflection;

using Zalnemex.Utilities;

namespace RtuAdmin.App.IsaGrafCs
{
    public class IsaGrafSystem : IIsaGrafSystem
    {
        private const string BASENAME = "ISaGRAF_Project";
        private const string ISAGRAFDBNAME = "PrjLibrary.mdb";
        public string ConfigName;
        public string ResourceName;
        private object _baseProject;
        /// <summary>
        /// Initialize overwrites this on every construction, so the BASENAME default does not
        /// survive. It can end up null, and then IsaProjectPath ends in a backslash.
        /// </summary>
        public string ISaGRAF_Project = BASENAME;

        private readonly IFileSecurityWhitelist _fileSecurityWhitelist;
        private readonly ReentrantScopeProxy _whiteListScopeProxy;

        /// <summary>
        /// The proxy must exist before Initialize runs, because Initialize hands it a scope.
        /// </summary>
        public IsaGrafSystem(object project, string projectName, string rtuName, string isaGrafProjectName, IFileSecurityWhitelist fileSecurityWhitelist)
        {
            _fileSecurityWhitelist = fileSecurityWhitelist;
            _whiteListScopeProxy = new ReentrantScopeProxy();
            Initialize(project, projectName, rtuName, isaGrafProjectName);
        }

        private string ConfigPath
        {
            get
            {
                string retVal = IsaProjectPath + "\\" + ConfigName;
                return retVal;
            }
        }

        /// <summary>
        /// With ProjectPath P, ProjectName N and the default folder name, this gives
        /// P\ISaGRAF\N\ISaGRAF_Project\PrjLibrary.mdb. RtuName is not part of this chain, only of
        /// the download paths.
        /// </summary>
        public virtual string DBConnectionPath
        {
            get
            {
                string retVal = IsaProjectPath + "\\" + ISAGRAFDBNAME;
                return retVal;
            }
        }

        /// <summary>
        /// Gives P\download\R\isagraf for ProjectPath P and RtuName R.
        /// </summary>
        public string DownloadIsagrafPath
        {
            get
            {
                string retVal = DownloadRtuPath + "\\isagraf";
                return retVal;
            }
        }

        public string DownloadPath
        {
            get
            {
                string retVal = TbProjectPath + "\\download";
                return retVal;
            }
        }

        public string DownloadRtuPath
        {
            get
            {
                string retVal = DownloadPath + "\\" + RtuName;
                return retVal;
            }
        }

        private string IsaGrafPath
        {
            get
            {
                string retVal = TbProjectPath + "\\ISaGRAF";
                return retVal;
            }
        }

        public string IsaProjectPath
        {
            get
            {
                string retVal = RtuPath + "\\" + ISaGRAF_Project;
                return retVal;
            }
        }

        public string ProjectName { get; set; }

        private string ResourcePath
        {
            get
            {
                string retVal = ConfigPath + "\\" + ResourceName;
                return retVal;
            }
        }

        public string RtuName { get; set; }
        public string RtuPath
        {
            get
            {
                string retVal = IsaGrafPath + "\\" + ProjectName;
                return retVal;
            }
        }

        /// <summary>
        /// Null when the host has no readable ProjectPath, since InvokeProject swallows the
        /// failure; paths built on it then start with a bare backslash.
        /// </summary>
        private string TbProjectPath
        {
            get
            {
                return (string)InvokeProject("ProjectPath", BindingFlags.GetProperty);
            }
        }

        public IReentrantScope WhitelistScope
        {
            get { return _whiteListScopeProxy;  }
        }

        /// <summary>
        /// Returns '?????' for any level not handled below.
        /// </summary>
        public string GetFolder(IsaFolder level)
        {
            string retVal = "?????";
            switch (level)
            {
                case IsaFolder.BASE:
                    retVal = FileUtil.GetParent(TbProjectPath);
                    break;
                case IsaFolder.TBPROJECT:
                    retVal = TbProjectPath;
                    break;
                case IsaFolder.ISAGRAF:
                    retVal = IsaGrafPath;
                    break;
                case IsaFolder.RTU:
                    retVal = RtuPath;
                    break;
                case IsaFolder.ISAPROJECT:
                    retVal = IsaProjectPath;
                    break;
                case IsaFolder.CONFIG:
                    retVal = ConfigPath;
                    break;
                case IsaFolder.RES:
                    retVal = ResourcePath;
                    break;
            }
            return retVal;
        }

        /// <summary>
        /// Returns ISaGRAF_Project_1, or ISaGRAF_Project_2 if the first folder already exists under
        /// RtuPath, and throws when both exist. The folder is only named here, not created.
        /// </summary>
        public string GetNewIsaGRAFProjectFolderName(RedundancyLevel redundancyLevel)
        {
            var i = 0;
            while (++i <= 2)
            {
                var testIsaProject = String.Format("{0}_{1}", BASENAME, i);
                var testIsaNewFolder = Path.Combine(RtuPath, testIsaProject);
                if (!Directory.Exists(testIsaNewFolder))
                    return testIsaProject;
            }
            throw new RtuAdminException("Too many ISaGRAF folders");
        }

        /// <summary>
        /// Can be called again to point the system at another project; the config and resource
        /// names are always config and res.
        /// </summary>
        public void Initialize(object project, string projectName, string rtuName, string isaGrafProjectName)
        {
            _baseProject = project;
            ProjectName = projectName;
            RtuName = rtuName;
            ConfigName = "config";
            ResourceName = "res";

            // With no name given, an existing RTU folder is searched for ISaGRAF_Project first,
            // then RTUnet. If neither is found, or the RTU folder is missing, the name stays null.
            if (isaGrafProjectName == null)
            {
                //if it already exists, we need to figure out whether it is ISaGRAF_Project or RTUnet
                var rtuFolder = GetFolder(IsaFolder.RTU);
                if (Directory.Exists(rtuFolder))
                {
                    var isaFolder = rtuFolder + "\\" + "ISaGRAF_Project";
                    if (Directory.Exists(isaFolder))
                    {
                        isaGrafProjectName = "ISaGRAF_Project";
                    }
                    else
                    {
                        isaFolder = rtuFolder + "\\" + "RTUnet";
                        if (Directory.Exists(isaFolder))
                        {
                            isaGrafProjectName = "RTUnet";
                        }
                    }
                }
            }
            ISaGRAF_Project = isaGrafProjectName;
            // The scope covers the database's directory, which is IsaProjectPath. WhitelistScope
            // always returns the one proxy made in the constructor, and this call gives that proxy
            // the new scope.
            _whiteListScopeProxy.Set(_fileSecurityWhitelist.GetWhitelistScope(new[] { Path.GetDirectoryName(DBConnectionPath) }));
        }

        /// <summary>
        /// Identifies the system by its resource folder path.
        /// </summary>
        public override string ToString()
        {
            string retVal = GetFolder(IsaFolder.RES);
            return retVal;
        }

        /// <summary>
        /// Invokes the named member on the host object by reflection; any failure gives null.
        /// </summary>
        private object InvokeProject(string funcName, BindingFlags flag)
        {
            try
            {
                object retVal = _baseProject.GetType().
                    InvokeMember(funcName, flag, null, _baseProject, null);
                return retVal;
            }
            catch (Exception x)
            {
                String strTmp = x.Message;
            }
            return null;

        }
    }
}
