/*
 * A string-keyed dictionary of settings with typed lookups that fall back to a caller's default
 * when a key is missing or unparsable. Lookups read from _dictionary, which is this instance or,
 * when one is given, a parent Settings, so a child shares its parent's values. List values are
 * comma-separated and each item is trimmed.
 */
using System;
using System.Collections.Generic;

namespace RtuAdmin.App.Utilities
{
	public class Settings:Dictionary<string,string>
	{
	    /// <summary>
	    /// Lookup target for every Get method; with a parent, keys are read from the parent rather
	    /// than from this instance.
	    /// </summary>
	    private readonly Settings _dictionary;

		public Settings()
		{
            _dictionary=this;
		}

        public Settings(Settings parentSettings)
        {
            if(parentSettings==null)
            {
                _dictionary=this;
                return;
            }

            _dictionary=parentSettings;          
        }

        public string Get(string key, string defaultVal)
        {
            string val = defaultVal;

            if (_dictionary.ContainsKey(key))
            {
                val = _dictionary[key];
            }

            return val;
        }

        public int GetInt(string key, int defaultVal)
        {
            int val = defaultVal;

            if (_dictionary.ContainsKey(key))
            {
                string valStr = _dictionary[key];
                try
                {
                    // A value that does not parse, such as "12a", leaves the default in place.
                    val= Int32.Parse(valStr);
                }
                catch (Exception)
                {
                    // not much we can do here
                }
            }

            return val;
        }

        public int[] GetInts(string key, int[] defaultVals)
        {
            int[] val = defaultVals;

            string[] vals = GetStrings(key);

            // An empty stored value splits into one empty string, which fails to parse and returns
            // the defaults; any bad item, as in "1, 2, x", discards the whole list.
            if (vals.Length > 0)
            {


                try
                {
                    val = new int[vals.Length];
                    for (int i = 0; i < val.Length; i++)
                    {
                        val[i] = int.Parse(vals[i]);
                    }

                }
                catch (Exception)
                {
                    // not much we can do here
                    val = defaultVals;
                }
            }

            return val;
        }

        protected string GetValue(string prefix, int num)
		{
			// Builds keys like "port.3" from prefix "port" and num 3; a missing key yields an
			// empty string.
			string key=prefix+"."+num;
		    string v = Get(key, null) ?? string.Empty;
		    return v.Trim();
		}

        protected string GetValue(string prefix, int num, int arrayPos)
        {
            string key = prefix + "." + num;
            string[] vals = GetStrings(key);

            string val;
            // Out-of-range positions give an empty string, e.g. "a, b" at position 2.
            if(vals.Length>arrayPos)
            {
                val = vals[arrayPos];
            }
            else
            {
                val = "";
            }

            return val.Trim();
        }

        private string[] GetStrings(string key)
        {
            string[] vals = new string[0];
            if (_dictionary.ContainsKey(key))
            {
                string valStr = _dictionary[key];
                vals = valStr.Split(",".ToCharArray());
                for (int i = 0; i < vals.Length; i++)
                {
                    vals[i] = vals[i].Trim();
                }
            }

            return vals;
        }
	}
}
