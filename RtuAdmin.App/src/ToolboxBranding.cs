/*
 * Supplies the application's branding: product name, about-box image, rectangle and text, protocol
 * labels, RTU, module and port names, and the lists of modules and ports to display. Each value
 * comes from a string-keyed base-class lookup (Get, GetInt, GetInts, GetValue, GetBitmap), and
 * every call here passes its own default. The module and port lists are filtered by the static
 * ToolboxApplication.ShowDeveloper flag at the moment they are read, so the result depends on that
 * flag's current value. The explicit IToolboxBranding members forward to the base-class members of
 * the same name.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using Zalnemex.Utilities.Logging;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Framework.ModelLayer;
using RtuAdmin.App.Utilities;

namespace RtuAdmin.App
{
    /// <summary>
    /// Branding values read through base-class lookups, each with a built-in default for when no
    /// override exists.
    /// </summary>
    public class ToolboxBranding : Branding, IToolboxBranding
    {
        /// <summary>
        /// Fallbacks for ProjectFile and RtuFolder when no branding value is found under their
        /// keys.
        /// </summary>
        const string DefaultProjectFile = "tb3.mdb";
        const string DefaultRtuFolder = "rtunet";

        public ToolboxBranding(ILogger logger) : base(logger)
        {
            // Assigned after the base constructor has run; ToolboxApplication's static constructor
            // reads Brand.ApplicationName right after building this object.
            DefaultApplicationName = "Toolbox PLUS";
        }

        public override Bitmap AboutBitmap
        {
            get
            {
                // Loaded on first read and kept in the inherited _aboutmap field, so later reads
                // return the same Bitmap object.
                if (_aboutmap == null)
                {
                    _aboutmap = GetBitmap("about.png");
                }

                return _aboutmap;
            }
        }

        /// <summary>
        /// A setting with anything other than exactly four integers falls back to 50,100,210,130
        /// (x, y, width, height).
        /// </summary>
        public Rectangle AboutRectangle
        {
            get
            {
                Rectangle p;
                var x = new[] { 50, 100, 210, 130 };
                var coords = GetInts("about.text.rectangle", x);
                // GetInts is given the fallback array as its default, but a stored value with the
                // wrong count, such as "10,20,30" (length 3), still lands in the else branch and
                // gives 50,100,210,130.
                if (coords != null && coords.Length == 4)
                {
                    p = new Rectangle(coords[0], coords[1], coords[2], coords[3]);
                }
                else
                {
                    p = new Rectangle(x[0], x[1], x[2], x[3]);
                }

                return p;
            }
        }

        /// <summary>
        /// Missing file gives "....", and a read error shows its message. Placeholders get the
        /// product version, and the build number is the revision part of the file version. The
        /// Version constructor throws if the file version is not in dotted numeric form.
        /// </summary>
        public string AboutText
        {
            get
            {
                // The file is looked for in the branding folder; with no file present the text
                // stays "...." and still goes through the placeholder replacement below.
                var filename = BRANDINGFOLDER + "\\" + "about.rtf";
                var aboutText = "....";
                try
                {
                    if (File.Exists(filename))
                    {
                        aboutText = File.ReadAllText(filename);
                    }
                }
                catch (Exception ex)
                {
                    // The exception message becomes the about text, so the user sees the read
                    // error in place of the content.
                    aboutText = ex.Message;
                }

                var assemblyInfo = FileVersionInfo.GetVersionInfo(GetType().Assembly.Location);
                aboutText = aboutText.Replace("%version%", assemblyInfo.ProductVersion);
                aboutText = aboutText.Replace("%buildnumber%", new Version(assemblyInfo.FileVersion).Revision.ToString());

                return aboutText;
            }
        }

        public string BaseProtocol => Get("baseprotocol", "Kingfisher");

        public string BaseProtocolPrefix => Get("baseprotocol.prefix", "KF");

        /// <summary>
        /// Only the value 1 enables it; any other number hides it.
        /// </summary>
        public bool BaseProtocolShow
        {
            get
            {
                // A stored 0 or 2 both give false, as does any value other than 1.
                var show = GetInt("baseprotocol.show", 1);
                return show == 1;
            }
        }

        public string Cp30 => GetRtu(RtuTypes.CP30, "CP-30");

        public string G30 => GetRtu(RtuTypes.G30, "G30");

        public string MC30MC31 => Get("module.mc3031", "MC-30/31");

        public string MC31 => GetModuleName(RTUModuleType.MC31);

        public string Mc30 => GetModuleName(RTUModuleType.MC30);

        public string ProjectFile
        {
            get
            {
                var f = Get("projectfile", DefaultProjectFile);
                return f;
            }
        }

        public string RtuFolder
        {
            get
            {
                var f = Get("rtufolder", DefaultRtuFolder);
                return f;
            }
        }

        /// <summary>
        /// First word of the protocol name, e.g. "Kingfisher" from "Kingfisher PLUS".
        /// </summary>
        public string ShortBaseProtocol
        {
            get
            {
                // Splits on single spaces only; a name with no space comes back whole, and a name
                // starting with a space gives an empty string.
                var x = BaseProtocol.Split(" ".ToCharArray());
                return x[0];
            }
        }

        public bool ShowVersionInTitle
        {
            get
            {
                var show = GetInt("showversionintitle", 1);
                return show == 1;
            }
        }

        public int[] DeveloperPorts()
        {
            var name = "rtu.developer.ports";
            // The null default means callers get null when no list is configured, and
            // DisplayablePorts then leaves its list unfiltered.
            var x = GetInts(name, null);
            return x;
        }

        /// <summary>
        /// The list of module ids for the RTU type. Unless developer mode is on, ids listed under
        /// rtu.developer.modules are removed. Null if the type has no list.
        /// </summary>
        public int[] DisplayableModules(RtuTypes rtuType)
        {
            // The key uses the enum's numeric value, so an RTU type with value 3 reads
            // "rtu.3.modules".
            var name = "rtu." + (int)rtuType + ".modules";
            var modules = GetInts(name, null);

            if (!ToolboxApplication.ShowDeveloper)
            {
                var developerModules = DeveloperModules();
                // If either list is missing the module list is returned unchanged, and a null list
                // stays null.
                if (developerModules != null && modules != null)
                {
                    var x = new List<int>();
                    foreach (var module in modules)
                    {
                        // Keeps the original order and any repeated ids; only ids found in the
                        // developer list are dropped.
                        if (Array.IndexOf(developerModules, module) < 0)
                        {
                            x.Add(module);
                        }
                    }

                    modules = x.ToArray();
                }
            }

            return modules;
        }

        /// <summary>
        /// Same filtering as DisplayableModules, for ports.
        /// </summary>
        public int[] DisplayablePorts(RtuTypes rtuType)
        {
            // Key built the same way as for modules, from the enum's numeric value, e.g.
            // "rtu.3.ports".
            var name = "rtu." + (int)rtuType + ".ports";
            var ports = GetInts(name, null);

            if (!ToolboxApplication.ShowDeveloper)
            {
                var developerPorts = DeveloperPorts();
                // As with modules, a missing developer list or port list returns the port list
                // untouched.
                if (developerPorts != null && ports != null)
                {
                    var x = new List<int>();
                    foreach (var port in ports)
                    {
                        if (Array.IndexOf(developerPorts, port) < 0)
                        {
                            x.Add(port);
                        }
                    }

                    ports = x.ToArray();
                }
            }

            return ports;
        }

        /// <summary>
        /// Short name plus description. Gives an empty string when the module has no name.
        /// </summary>
        public string GetModuleLongName(RTUModuleType componentType)
        {
            var shortName = GetModuleName(componentType);
            // Both null and empty names end here, so a module with no name never gets a long name
            // built from its description alone.
            if ((shortName == null) || (shortName.Length == 0))
            {
                return "";
            }

            var description = GetModuleDescription(componentType);
            // A null description joins as empty text, giving the short name followed by a trailing
            // space.
            var longName = shortName + " " + description;
            return longName;
        }

        /// <summary>
        /// The last argument picks the field: 0 is the name, 1 the short name and 2 the
        /// description.
        /// </summary>
        public string GetModuleName(RTUModuleType componentType)
        {
            return GetValue("module", (int)componentType, 0);
        }

        public string GetModuleShortName(RTUModuleType componentType)
        {
            return GetValue("module", (int)componentType, 1);
        }

        public string GetPort(RTUPortType portType)
        {
            return GetValue("port", (int)portType);
        }

        public string GetRtu(RtuTypes rtuType, string defaultName)
        {
            // GetRtu backs the Cp30 and G30 properties, which pass their built-in names as the
            // default.
            var name = GetValue("rtu", (int)rtuType);

            // Null and empty both fall back, so a branding entry set to an empty value still shows
            // the default name.
            if (string.IsNullOrEmpty(name))
            {
                name = defaultName;
            }

            return name;
        }

        public int[] Protocols()
        {
            var name = "protocols";
            var x = GetInts(name, null);
            return x;
        }

        private int[] DeveloperModules()
        {
            var name = "rtu.developer.modules";
            var x = GetInts(name, null);
            return x;
        }

        private string GetModuleDescription(RTUModuleType componentType)
        {
            return GetValue("module", (int)componentType, 2);
        }

        /// <summary>
        /// The explicit interface members pass straight to the base-class members, so code holding
        /// an IToolboxBranding sees the same values as code using this class directly.
        /// </summary>
        Bitmap IToolboxBranding.GetBitmap(string name)
        {
            return GetBitmap(name);
        }

        Icon IToolboxBranding.GetIcon(string name)
        {
            return GetIcon(name);
        }

        string IToolboxBranding.Get(string key, string deflt)
        {
            return Get(key, deflt);
        }

        int IToolboxBranding.GetInt(string key, int deflt)
        {
            return GetInt(key, deflt);
        }

        int[] IToolboxBranding.GetInts(string key, int[] deflt)
        {
            return GetInts(key, deflt);
        }

        bool IToolboxBranding.ContainsValue(string value)
        {
            return ContainsValue(value);
        }

        Dictionary<string, string>.Enumerator IToolboxBranding.GetEnumerator()
        {
            return GetEnumerator();
        }

        Icon IToolboxBranding.ApplicationIcon => ApplicationIcon;

        string IToolboxBranding.ApplicationName => ApplicationName;

        string IToolboxBranding.ApplicationVersion => ApplicationVersion;

        string IToolboxBranding.Copyright => Copyright;

        string IToolboxBranding.Website => Website;

        Bitmap IToolboxBranding.WorkspaceBitmap => WorkspaceBitmap;

        IEqualityComparer<string> IToolboxBranding.Comparer => Comparer;

        Dictionary<string, string>.KeyCollection IToolboxBranding.Keys => Keys;

        Dictionary<string, string>.ValueCollection IToolboxBranding.Values => Values;
    }
}
