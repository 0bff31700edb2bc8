/*
 * Holds string settings, each with a redundancy flag, sorted by key; a key may carry a "." plus
 * processor-id suffix. Lookups try the suffixed key first and fall back to the plain key. Set
 * always writes the suffixed form, while Add stores the key exactly as given. A missing setting
 * reads as "", and GetInt substitutes a default value.
 */
using System;
using System.Collections.Generic;

namespace RtuAdmin.App.Utilities
{
	public class SettingsDictionary : SortedDictionary<string, SettingValue>
	{
		#region Fields

		readonly string _endBit;

		#endregion

		#region Constructors

		public SettingsDictionary(int processorId)
		{
			// Example: processor 2 gives the suffix ".2".
			_endBit = "." + processorId;
		}

		#endregion

		#region Public methods

		public void Add(string key, string value)
		{
			// The key is stored without a suffix. SortedDictionary.Add throws on a duplicate key.
			this.Add(key, value, false);
		}

		public void Add(string key, string value, bool sameAcrossRedundancy)
		{
			var settingValue = new SettingValue(value, sameAcrossRedundancy);
			base.Add(key, settingValue);
		}

		public bool ContainsExactKey(string key)
		{
			return base.ContainsKey(key);
		}

		public new bool ContainsKey(string key)
		{
			// Example with processor 2: both "Rate" and "Rate.2" check "Rate.2" first and then
			// "Rate".
			if (key.EndsWith(_endBit))
			{
				key = key.Substring(0, key.Length - _endBit.Length);
			}

			var key2 = key + _endBit;
			if (base.ContainsKey(key2))
			{
				return true;
			}

			if (base.ContainsKey(key))
			{
				return true;
			}

			return false;
		}

		public string Get(string key)
		{
			if (key.EndsWith(_endBit))
			{
				key = key.Substring(0, key.Length - _endBit.Length);
			}

			var key2 = key + _endBit;
			SettingValue val = null;

			if (base.ContainsKey(key2))
			{
				val = this[key2];
			}
			else if (base.ContainsKey(key))
			{
				val = this[key];
			}

			if (val != null)
			{
				return val.Value;
			}

			// A missing key returns the same "" as a stored empty value, so the two cases cannot
			// be told apart here.
			return "";
		}

		public string Get(string key, int processorId)
		{
			// Follows the same fallback rules as Get(key), but uses the given processor's suffix.
			var suffix = "." + processorId;
			if (key.EndsWith(suffix))
			{
				key = key.Substring(0, key.Length - suffix.Length);
			}

			var key2 = key + suffix;
			SettingValue val = null;

			if (base.ContainsKey(key2))
			{
				val = this[key2];
			}
			else if (base.ContainsKey(key))
			{
				val = this[key];
			}

			if (val != null)
			{
				return val.Value;
			}

			return "";
		}

		public int GetInt(string key, int defaultVal)
		{
			int result = defaultVal;
			string s = this.Get(key);
			try
			{
				// A missing key yields "", which fails to parse, so the default is returned; any
				// other parse failure is swallowed the same way.
				result = Int32.Parse(s);
			}
			catch (Exception)
			{
			}
			return result;
		}

		public void Set(string key, string val)
		{
			Set(key, val, false);
		}

		public void Set(string key, string val, bool sameAcrossRedundancy)
		{
			// Replaces the suffixed entry or adds it. A plain entry with the same key is left
			// unchanged, but lookups prefer the suffixed one.
			var key2 = key + _endBit;
			var settingValue = new SettingValue(val, sameAcrossRedundancy);
			if (base.ContainsKey(key2))
			{
				this[key2] = settingValue;
			}
			else
			{
				base.Add(key2, settingValue);
			}
		}

		public void SetInt(string key, int val, bool sameAcrossRedundancy)
		{
			this.Set(key, val.ToString(), sameAcrossRedundancy);
		}

		#endregion
	}

	#region Other types

	public class SettingValue
	{
		#region Fields

		public bool SameAcrossRedundancy;
		public string Value;

		#endregion

		#region Constructor

		public SettingValue(string value, bool sameAcrossRedundancy)
		{
			this.Value = value;
			this.SameAcrossRedundancy = sameAcrossRedundancy;
		}

		#endregion

		#region Public methods

		public override string ToString()
		{
			// Example: "'5' Same".
			return string.Format("'{0}' {1}", this.Value, this.SameAcrossRedundancy ? "Same" : "Independent");
		}

		#endregion
	}

	#endregion
}
