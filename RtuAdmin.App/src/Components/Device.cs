/*
 * Gives a device that is backed by one DataRow access to its columns and to its named parameters
 * in a shared parameter table. Parameter keys may end in ".n", where n is a processor id, so one
 * device can hold several copies of a setting. Getters that take a processor id read the suffixed
 * key first and fall back to the bare key. Setters write through DBParams and then call the
 * abstract OnParamSet hook. Setters of row columns call UpdateModel after a change.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using Zalnemex.Utilities;
using Zalnemex.Utilities.Logging;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Utilities;


namespace RtuAdmin.App.Components
{
	public abstract class Device : IDevice
	{
		/// <summary>
		/// Not read by this class.
		/// </summary>
		protected readonly DataTable DeviceTable;
		/// <summary>
		/// Rows are read here through their Name, ID and Val columns: the key, the owning device's
		/// Id and the stored value.
		/// </summary>
		public readonly DataTable ParamTable;
		private readonly ILogger _logger;

		public DataRow DeviceRow;
		/// <summary>
		/// Column names into DeviceRow, not assigned in this class. While NameName, NumberName or
		/// ParentIdName is null, Name returns null, Number returns 0 and ParentId returns 0.
		/// </summary>
		protected string IdName;
		protected string NameName;
		protected string NumberName;
		protected string ParentIdName;


		protected Device(DataTable devTable, DataTable paramTable, DataRow devRow, ILogger logger)
		{
			Project = null;
			DeviceTable = devTable;
			ParamTable = paramTable;
			DeviceRow = devRow;
			_logger = logger;
		}


		public string Contact
		{
			get { return GetParam("Contact"); }
			set { SetParam("Contact", value); }
		}

		/// <summary>
		/// True both when there is no row and when the row has left the table, so a removed device
		/// counts as deleted.
		/// </summary>
		public bool Deleted
		{
			get
			{
				if ((DeviceRow == null) ||
				    (DeviceRow.RowState == DataRowState.Deleted) || (DeviceRow.RowState == DataRowState.Detached))
				{
					return true;
				}
				return false;
			}
		}

		public int EventsMaximum
		{
			get { return GetIntParam("EventsMaximum", 10000); }
			set { SetParam("EventsMaximum", value); }
		}

		/// <summary>
		/// Assigning writes the column and then calls UpdateModel, whether or not the value
		/// changed.
		/// </summary>
		public int GroupId
		{
			get { return Convert.ToInt32(DeviceRow["GroupId"]); }
			set
			{
				DeviceRow["GroupId"] = value;
				UpdateModel();
			}
		}

		public bool HasGeoLocation
		{
			get
			{
				// A location of exactly (0, 0) counts as none. That is also what the 0.0 defaults
				// give when neither parameter exists.
				return (Latitude != 0.0) || (Longitude != 0.0);
			}
		}

		public double Latitude
		{
			get { return GetRealParam("Latitude", 0.0); }
			set { SetParam("Latitude", value); }
		}

		public double Longitude
		{
			get { return GetRealParam("Longitude", 0.0); }
			set { SetParam("Longitude", value); }
		}

		public IProject Project { get; protected set; }

		/// <summary>
		/// Returns 0 for a missing, deleted or detached row, so parameter lookups then use device
		/// id 0.
		/// </summary>
		public int Id
		{
			get
			{
				if (DeviceRow == null ||
				    DeviceRow.RowState == DataRowState.Deleted || DeviceRow.RowState == DataRowState.Detached)
				{
					return 0;
				}
				return (int) (DeviceRow[IdName]);
			}
		}

		public virtual string Name
		{
			get
			{
				string s = null;
				if (NameName == null)
				{
					return null;
				}
				object o = DeviceRow[NameName];
				// Any non-string value, such as DBNull, makes the getter return null.
				if (o.GetType().Equals(typeof(string)))
				{
					s = (string) DeviceRow[NameName];
				}
				return s;
			}
			set
			{
				if (NameName != null)
				{
					// Writes only on a real change, so UpdateModel is not called for an assignment
					// of the same name.
					if ((Name == null) || (!Name.Equals(value)))
					{
						DeviceRow[NameName] = value;
						UpdateModel();
					}
				}
			}
		}

		public virtual int? Number
		{
			get
			{
				// GetDeviceNumber returns 0 while NumberName is null and -999999 when the cell
				// does not hold an int.
				return GetDeviceNumber(NumberName, DeviceRow);
			}
			set
			{
				if (NumberName != null)
				{
					var num = Number;
					if ((num != value) || (num == null) != (value == null))
					{
						DeviceRow[NumberName] = value;
						UpdateModel();
					}
				}
			}
		}

		public int ParentId
		{
			get
			{
				int id = -999999;
				if (ParentIdName == null)
				{
					return 0;
				}
				object o = DeviceRow[ParentIdName];
				if (o.GetType().Equals(typeof(int)))
				{
					id = (int) DeviceRow[ParentIdName];
				}
				return id;
			}
			set
			{
				// Unlike Name and Number, a change here does not call UpdateModel.
				if ((ParentIdName != null) && (ParentId != value))
				{
					DeviceRow[ParentIdName] = value;
				}
			}
		}


		public bool GetBoolParam(string paramName, bool defaultVal)
		{
			return DBParams.GetBool(ParamTable, paramName, Id, defaultVal);
		}

		public bool GetBoolParam(string paramName, bool defaultVal, int processorId)
		{
			// Example: "Run.4" with processor 2 looks up "Run.2" and falls back to "Run". Because
			// the fallback happens whenever the suffixed value equals the default, a suffixed
			// value that matches the default is not told apart from a missing one.
			var baseKey = BareKey(paramName);
			var keyName = baseKey + "." + processorId; // unformatted, with suffix
			bool val = DBParams.GetBool(ParamTable, keyName, Id, defaultVal);
			if (val != defaultVal)
			{
				return val;
			}
			val = DBParams.GetBool(ParamTable, baseKey, Id, defaultVal);
			return val;
		}


		public char GetCharProperty(string name, int itemNum, int processorId)
		{
			var str = GetParam(name, processorId);
			var newChar = '?';
			// If the string is missing or too short for itemNum, the result is '?'.
			if ((str != null) && (str.Length > itemNum))
			{
				newChar = str[itemNum];
			}
			return newChar;
		}

		public int GetIntParam(string paramName, int defaultVal)
		{
			return DBParams.GetInt(ParamTable, paramName, Id, defaultVal);
		}

		public int GetIntParam(string paramName, int defaultVal, int processorId)
		{
			return GetIntParam(paramName, defaultVal, processorId, false);
		}

		public int GetIntParam(string paramName, int defaultVal, int processorId, bool defaultOK)
		{
			var baseKey = BareKey(paramName);
			var keyName = baseKey + "." + processorId; // unformatted, with suffix
			var val = DBParams.GetInt(ParamTable, keyName, Id, defaultVal);
			// defaultOK accepts the suffixed value even when it equals the default, so the bare
			// key is never consulted.
			if (defaultOK || (val != defaultVal))
			{
				return val;
			}
			val = DBParams.GetInt(ParamTable, baseKey, Id, defaultVal);
			return val;
		}


		public bool GetMaskProperty(string name, int itemNum, int processorid)
		{
			var str = GetParam(name, processorid);
			if (str == null)
				return false;
			if (str.StartsWith("0x"))
				str = str.Substring(2);

			// The text is read as hex with or without "0x". Example: "0x0A" with itemNum 1 gives
			// 0b1010 & 0b10, which is nonzero, so the result is true.
			var val = int.Parse(str, NumberStyles.HexNumber);

			var myMask = 0x1 << itemNum;
			var maskIsSet = ((val & myMask) != 0) ? true : false;

			return maskIsSet;
		}

		public string GetParam(string paramName)
		{
			return DBParams.Get(ParamTable, paramName, Id);
		}

		public string GetParam(string paramName, int processorId)
		{
			var baseKey = BareKey(paramName);
			var keyName = baseKey + "." + processorId; // unformatted, with suffix
			var s = DBParams.Get(ParamTable, keyName, Id);
			// Unlike the bool and int overloads, this one falls back only when the suffixed key is
			// absent (null).
			if (s == null)
			{
				s = DBParams.Get(ParamTable, baseKey, Id);
			}
			return s;
		}

		public void SetBoolParam(string paramName, bool value, int processorId)
		{
			// Processor 0 means the unsuffixed key, so no ".0" key is ever created.
			if (processorId == 0)
			{
				SetParam(paramName, value ? "1" : "0");
				return;
			}
			SetParam(paramName, value ? "1" : "0", processorId);
		}

		public void SetIntParam(string paramName, int value)
		{
			// Always writes and notifies, even when the value is unchanged.
			DBParams.Set(ParamTable, paramName, Id, value.ToString());
			OnParamSet(paramName, value);
		}

		public void SetIntParam(string paramName, int value, int processorId)
		{
			if (processorId == 0)
			{
				SetIntParam(paramName, value);
				return;
			}
			SetParam(paramName, value.ToString(), processorId);
		}

		public void SetParam(string paramName, object value)
		{
			var oldVal = GetParam(paramName);
			// A null value is ignored. Otherwise the parameter is stored as text, and OnParamSet
			// is called only after a write.
			if (value != null)
			{
				if ((oldVal == null) || (!oldVal.Equals(value)))
				{
					string s = value.ToString();
					DBParams.Set(ParamTable, paramName, Id, s);
					OnParamSet(paramName, value);
				}
			}
		}

		public void SetParam(string paramName, object value, int processorId)
		{
			if (processorId == 0)
			{
				SetParam(paramName, value);
				return;
			}
			var baseKey = BareKey(paramName);
			var keyName = baseKey + "." + processorId;
			var oldVal = GetParam(keyName);
			if (value != null)
			{
				if ((oldVal == null) || (!oldVal.Equals(value)))
				{
					string s = value.ToString();
					DBParams.Set(ParamTable, keyName, Id, s);
					// The hook receives the suffixed key, for example "Rate.3", not the bare name.
					OnParamSet(keyName, value);
				}
			}
		}


		public static int? GetDeviceNumber(string columnName, DataRow row)
		{
			int num = -999999;
			if (columnName == null)
			{
				return 0;
			}
			object o = row[columnName];
			if (o.GetType().Equals(typeof(int)))
			{
				num = (int) row[columnName];
			}
			return num;
		}

		public string GetParam(string paramName, string defaultVal)
		{
			return DBParams.Get(ParamTable, paramName, Id, defaultVal);
		}

		/// <summary>
		/// Collects only this device's rows whose key suffix equals processorId. Keys are returned
		/// bare, so the list can be passed to SetParams for another processor.
		/// </summary>
		public LinkedList<Pair> GetParams(int processorId)
		{
			var list = new LinkedList<Pair>();
			var devId = Id;
			foreach (DataRow row in ParamTable.Rows)
			{
				if (row.RowState == DataRowState.Deleted)
				{
					continue;
				}
				var key = (string) row["Name"];
				var id = (int) row["ID"];
				var procId = KeyProcessorId(key);
				if (processorId != procId || devId != id)
				{
					continue;
				}
				var p = new Pair
				{
					Src = BareKey(key),
					Dest = row["Val"],
				};
				list.AddLast(p);
			}
			return list;
		}

		public static int GetProcessorId(DataRow row)
		{
			var key = (string) row["Name"];
			return KeyProcessorId(key);
		}

		public double GetRealParam(string paramName, double defaultVal)
		{
			return DBParams.GetReal(ParamTable, paramName, Id, defaultVal);
		}

		public uint GetUintParam(string paramName, uint defaultVal)
		{
			return DBParams.GetUint(ParamTable, paramName, Id, defaultVal);
		}

		public void RepairParams(int priProcessorId, int secProcessorId)
		{
			if (priProcessorId != 0)
			{
				// CurrentRows leaves out deleted rows. Example: with primary 3 and secondary 4,
				// "Rate.7" is renamed "Rate.3", while "Rate", "Rate.3" and "Rate.4" are left
				// alone.
				var rows = ParamTable.Select(("ID=" + Id), "", DataViewRowState.CurrentRows); 
				foreach (DataRow row in rows)
				{
					var id = GetProcessorId(row);
					if ((id != 0) && (id != priProcessorId) && (id != secProcessorId))
					{
						SetProcessorId(row, priProcessorId);
					}
				}
			}
		}

		public void SetParams(LinkedList<Pair> param, int processorId)
		{
			foreach (var p in param)
			{
				// Each entry goes through SetParam, so null values are skipped and unchanged ones
				// are not rewritten.
				SetParam((string)p.Src, p.Dest, processorId);
			}
		}

		public static void SetProcessorId(DataRow row, int id)
		{
			var oldKey = (string) row["Name"];
			var key = BareKey(oldKey);
			var newKey = key + "." + id;
			row["Name"] = newKey;
		}

		public void SetUintParam(string paramName, uint value)
		{
			DBParams.Set(ParamTable, paramName, Id, value.ToString());
			OnParamSet(paramName, value);
		}


		static string BareKey(string key)
		{
			var p = key.LastIndexOf('.');
			string baseKey = key;
			// The dot must not be first or last. "Rate.2" becomes "Rate", while "Rate.x", ".2" and
			// "Rate." are returned unchanged.
			if ((p > 0) && (p != key.Length - 1))
			{
				// Should have format xxx.n ... check n is an integer
				var suffix = key.Substring(p + 1);
				int r;
				var isInteger = int.TryParse(suffix, out r);
				if (isInteger)
				{
					baseKey = key.Substring(0, p);
				}
				
			}
			return baseKey;
		}

		static int KeyProcessorId(string key)
		{
			int id = 0;
			int p = key.LastIndexOf('.');
			var suffix = "";
			if ((p >= 0) && ((p + 1) < key.Length))
			{
				suffix = key.Substring(p + 1);
				// When parsing fails, TryParse sets id to 0, so "Rate.x" and "Rate" both map to
				// processor 0.
				int.TryParse(suffix, out id);
			}
			return id;
		}
		protected T GetRowValue<T>(string columnName, T defaultValue = default(T))
		{
			var value = DeviceRow[columnName];
			// A DBNull cell yields defaultValue. Any other value is cast directly, so a cell of
			// another type throws InvalidCastException.
			if (value is DBNull)
			{
				return defaultValue;
			}
			return (T) value;
		}

		public abstract void UpdateModel();

		protected abstract void OnParamSet(string paramName, object value);
	}
}
