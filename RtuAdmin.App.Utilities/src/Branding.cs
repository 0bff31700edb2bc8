using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.App.Utilities
{
	public class Branding:SettingsFile
	{
		/// <summary>
		/// Folder that GetBitmap and GetIcon join file names onto with a backslash.
		/// </summary>
		protected readonly string BRANDINGFOLDER;
        private readonly bool FileFound;

        private readonly ILogger _logger;
        protected string DefaultApplicationName = "Application";
        public string DefaultApplicationVersion = "1.0.0";
        private string DefaultCopyright = "2009";
        private string DefaultWebsite = "www.google.com";
		protected Bitmap _aboutmap;
        private Icon _appIcon;
        private Bitmap _workspacemap;

        public Branding(ILogger logger)
            : this(logger, Application.StartupPath + @"\Branding")
		{}

        public Branding(ILogger logger, string brandingFolder)
            : base("Brand Information", brandingFolder + @"\Branding.txt")
		{
            _logger = logger.GetChild("Branding");
		    BRANDINGFOLDER=brandingFolder;
		    // Path is the base class field holding the Branding.txt path passed to the base
		    // constructor above.
		    FileFound=File.Exists(Path);
		    if(FileFound)
		    {
                Read();
		    }
		    else
		    {
                string msg = string.Format("Unable to find branding folder '{0}'.", Path);
                _logger.Error(msg);
		    }

        }

	    public virtual Bitmap AboutBitmap
	    {
	        get
	        {
	            // A missing file leaves the field null, so each later access tries the disk again.
	            if(_aboutmap==null)
	            {
	                _aboutmap=GetBitmap("about.png");
				}

	            return _aboutmap;
	        }
	    }

	    public Icon ApplicationIcon
	    {
	        get
	        {
	            if(_appIcon==null)
	            {
	                _appIcon=GetIcon("application.ico");
	            }

	            return _appIcon;
	        }
	    }

	    public string ApplicationName
	    {
	        get { return Get("application.name",DefaultApplicationName); }
	    }

		public string ApplicationVersion
		{
			get 
			{
				// GetType() is the runtime type, so a subclass in another assembly reports that
				// assembly's informational version.
				var a = GetType()
					.Assembly
					.GetCustomAttributes(typeof(AssemblyInformationalVersionAttribute), false)
					[0] as AssemblyInformationalVersionAttribute;
				return a.InformationalVersion;
			}
		}

    	public string Copyright
	    {
	        get { return Get("copyright",DefaultCopyright); }
	    }

	    public string Website
	    {
	        get { return Get("website",DefaultWebsite); }
	    }

	    public Bitmap WorkspaceBitmap
	    {
	        get
	        {
	            if(_workspacemap==null)
	            {
	                _workspacemap=GetBitmap("workspace.png");
	            }

	            return _workspacemap;
	        }
	    }

	    public Bitmap GetBitmap(string filename)
	    {
	        string filePath = BRANDINGFOLDER+@"\"+ filename;
	        Bitmap bm = null;

			// Returns null rather than throwing when the file is absent; a file that exists but is
			// not a valid image is not caught here.
			if (File.Exists(filePath))
			{
				bm = new Bitmap(filePath);
			}

			return bm;
	    }

	    public Icon GetIcon(string filename)
	    {
	        string filePath = BRANDINGFOLDER + @"\" + filename;
            Icon appIcon = null;

            if (File.Exists(filePath))
            {
                // Unlike GetBitmap, a file that cannot be read as an icon also yields null.
                try
                {
                    appIcon = new Icon(filePath);
                }
                catch (Exception)
                {
                    appIcon = null;
                }
            }

            return appIcon;
	    }
	}
}
