using System;
using System.Collections.Generic;
using System.IO;
using System.Linq.Expressions;
using System.Windows.Forms;


namespace RtuAdmin.App
{
    /// <summary>
    /// Specialization of the Dictionary class for managing config sections in the RTUAdmin program
    /// </summary>
    [Serializable]
    public class ConfigSection : Dictionary<string, Dictionary<string, string>>
    {
        #region Constructors

        /// <summary>
        /// Outer key is the subsection name, inner dictionary maps sub-key to value.
        /// </summary>
        public ConfigSection()
        {
        }
        #endregion
    }


    /// <summary>
    /// Class for reading and writing config files
    /// </summary>
    public class ConfigFile
    {
        #region -=< Fields >

        /// <summary>
        /// Flat key to value map, filled once by the constructor; the first occurrence of a key
        /// wins.
        /// </summary>
        private readonly Dictionary<string, string> _configLines = new Dictionary<string, string>();
        #endregion


        #region -=< Constructors >

        /// <summary>
        /// Class constructor
        /// </summary>
        public ConfigFile(string filePath)
        {
            // Any read error leaves the map empty or partly filled, without any signal, so lookups
            // fall back to their defaults.
            try
            {
                using (StreamReader reader = new StreamReader(filePath))
                {
                    string ln;
                    while ((ln = reader.ReadLine()) != null)
                    {
                        // Only lines whose very first character is '#' count as comments; a line
                        // with leading spaces before '#' is parsed.
                        if (ln.Length > 0 && !ln.Substring(0, 1).Equals("#")) // Empty line or comment
                        {
                            string[] splitLnArray = ln.Split(new char[] {'='});
                            if (splitLnArray.Length >= 2)
                            {
                                // Get param name, value and description
                                string paramName = splitLnArray[0].Trim();
                                // The value is everything after the first '=', so values may
                                // contain '='; e.g. a=b=c gives key "a", value "b=c".
                                int idxFirstEqualSign = ln.IndexOf('=');
                                string paramValue = ln.Substring(idxFirstEqualSign + 1).Trim();
                                // One leading and one trailing quote are removed separately, so an
                                // unmatched quote is removed as well.
                                if (paramValue.StartsWith("\""))
                                    paramValue = paramValue.Substring(1);
                                if (paramValue.EndsWith("\""))
                                    paramValue = paramValue.Substring(0, paramValue.Length - 1);

                                // Add param to _configLines
                                if (!_configLines.ContainsKey(paramName))
                                    _configLines.Add(paramName, paramValue);
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }
        #endregion

        #region -=< Methods >

        #region < Get methods >

        /// <summary>
        /// Gets the value of parameter parName
        /// </summary>
        public string GetParameter(string parName, string defaultStr)
        {
            string result;
            if (_configLines.ContainsKey(parName))
                result = _configLines[parName];
            else
                result = defaultStr;
            return result;
        }

        /// <summary>
        /// Returns config file section
        /// </summary>
        public ConfigSection GetSection(string sectionName)
        {
            // String denoting the key for the section name
            sectionName += "[";
            ConfigSection section = new ConfigSection();
            // Keys look like name[sub].key; e.g. "portNames[COM1].PortName" with section
            // "portNames" gives sub "COM1", key "PortName".
            foreach (string key in _configLines.Keys) {
                string valueStr = _configLines[key];
                try {
                    // Check for correct key format, e.g. "portNames[COM1].PortName"
                    if (key.Length >= sectionName.Length &&
                            key.Substring(0, sectionName.Length).Equals(sectionName)) {
                        // Uses the first "]." in the key; if it comes before the prefix ends,
                        // Substring throws and the key is skipped by the empty catch.
                        int idxNext = key.IndexOf("].");
                        if (idxNext != -1) {
                            string subSectionName = key.Substring(sectionName.Length,
                                    idxNext - sectionName.Length);
                            string subKeyName = key.Substring(idxNext+2);
                            if (!section.ContainsKey(subSectionName))
                                section.Add(subSectionName, new Dictionary<string, string>());
                            // Add cannot throw for duplicates here because the source keys are
                            // unique.
                            section[subSectionName].Add(subKeyName, valueStr);
                        }
                    }
                } catch {}
            }

            return section;
        }

        /// <summary>
        /// Gets all parameters in a subsection/main tag
        /// </summary>
        public Dictionary<string, string> GetSubsection(string subsectionName)
        {
            Dictionary<string, string> subsection = new Dictionary<string, string>();

            // String denoting the key for the section name
            subsectionName += ".";

            foreach (string key in _configLines.Keys) {
                string valueStr = _configLines[key];
                try {
                    // Check for correct key format, e.g. "portNames.COM1"
                    if (key.StartsWith(subsectionName)) {
                        // Keys look like name.sub; e.g. "portNames.COM1" with subsection
                        // "portNames" gives key "COM1". Nested keys keep the rest after the first
                        // dot.
                        string subKeyName = key.Substring(subsectionName.Length); 
                        subsection.Add(subKeyName, valueStr);
                    }
                } catch {}
            }
            return subsection;
        }
        #endregion

        #endregion
    }
}
