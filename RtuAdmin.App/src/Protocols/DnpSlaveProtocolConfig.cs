/*
 * Holds the DNP3 slave protocol settings for an RTU and moves them between three forms: a
 * key/value settings dictionary read by one constructor, an IProtocol parameter store through Load
 * and Store, and the text configuration built by GetConfigText. Every constructor runs Init first,
 * which gives each field its default and fills ProtParams. Load and Store rely on ProtParams slot
 * numbers to pair each field with its parameter name and default, so they must agree with Init on
 * those slots. GetConfigText adds lines for each DNP point, archiving entries and mappings to the
 * field values, all under the protocol[8]. section.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using RtuAdmin.App.Downloading.Models;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Framework.ModelLayer;
using RtuAdmin.App.IsaGrafCs;
using RtuAdmin.App.Isagraf;
using RtuAdmin.Framework.Protocols;
using Zalnemex.Utilities;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.App.Protocols
{

	// -------------------------------------------------------------------
	// ------------------ PROTOCOL CONFIG FOR DNP SLAVE -------------------
	// -------------------------------------------------------------------

	public class DnpSlaveProtocolConfig : ProtocolConfig
	{
		/// <summary>
		/// Indexes into ProtParams, as Init assigns them.
		/// </summary>
		public enum ParamNumber
		{
			/// <summary>
			/// Each value equals the ProtParams slot that Init fills for the matching setting, e.g.
			/// TimePoll = 5 is the "TimerPoll" slot and LimitEventQueuing = 43 is the
			/// "limitEventQueuing" slot.
			/// </summary>
			TimePoll = 5,
			AppLayerTimeout = 24,
			SelectTimeout = 25,
			IncludeUnsolicitedSupport = 26,
			LimitEventQueuing = 43
		}

		private readonly ILogger _logger;

		/// <summary>
		/// Written to the text configuration as confirm_timeout and read from the settings key of
		/// the same name.
		/// </summary>
		public int AppLayerTimeout;

		public string AuthUpdateKey;

		/// <summary>
		/// Init sets this same value again, so the initializer and Init agree on 10000.
		/// </summary>
		public int BufferDepth = 10000;

		public bool EnableUnsolicited;

		public bool LimitEventQueuing;

		public int LinkConfigConfirmMode;

		public int LinkConfirmTimeout;

		/// <summary>
		/// Src is stored as "mappingN.address" and Dest as "mappingN.offset" by Store and Load, and
		/// GetConfigText writes them as SrcStr:DestStr.
		/// </summary>
		public List<Pair<int, int>> Mapping = new List<Pair<int, int>>();

		public int MaxRetries;

		public int MaxRxFragment;

		public int MaxRxFrameSize;

		/// <summary>
		/// Index j - 1 holds event class j, for classes 1 to 3; the array exists before Init runs
		/// because field initializers run before the constructor body.
		/// </summary>
		public int[] MaxDelayTime = new int[3];

		public int[] MaxNumberEvents = new int[3];

		public int MaxTxFragment;

		public int MaxTxFrameSize;

		/// <summary>
		/// One count per entry of Info.Types, allocated by Init; the settings constructor and Load
		/// overwrite it.
		/// </summary>
		public int[] NumVars;

		/// <summary>
		/// Length of ProtParams; Init fills slots 0 to 46, and Load and Store address them by these
		/// fixed positions.
		/// </summary>
		private int NUMITEMS = 47;

		public int ListenDnpPort;

		public int TransmitDnpPort;

		/// <summary>
		/// Init leaves this true; the settings constructor clears it after counting points, and
		/// Load takes it from parameter slot 34.
		/// </summary>
		public bool NumVarsUsed = true;

		public bool PermitMultiFrag;

		public int ReplyTimeout;

		public bool RequireAuthentication;

		public bool RequireMultiFragConfirm;

		public int SelectTimeout;

		public int SessionKeyTimeout;

		public bool SuppressMessageForwarding;

		public bool SynchISaGRAF;

		public int TimerPoll;

		/// <summary>
		/// Init sets 7, and the value is written as unsol_class_mask.
		/// </summary>
		public int UnsolicitedClassMask;

		/// <summary>
		/// Kept as a string and written verbatim after "default_master = ".
		/// </summary>
		public string UnsolicitedReportAddresses;

		public bool UpdateStaticValues;
        
		/// <summary>
		/// Init fills the defaults and ProtParams here, so the settings constructor, which chains
		/// to this one, starts from the same defaults.
		/// </summary>
		public DnpSlaveProtocolConfig(ILogger logger)
		{
		    _logger = logger;
            Init();
		}

		/// <summary>
		/// Starts from Init's defaults, then overrides them with values from the dictionary; a null
		/// dictionary keeps every default and sets every NumVars count to zero.
		/// </summary>
		public DnpSlaveProtocolConfig(Rtu rtu, Dictionary<string, string> settings, ILogger logger)
			: this(logger)
		{
			// Any exception here, such as a failed int.Parse, a missing required key or the
			// ArgumentException from a range check, is caught below and stops the parsing; fields
			// assigned before that point keep their new values, and the rest keep Init's defaults.
			try
			{
				if (settings != null)
				{
					if (settings.ContainsKey("max_rx_frag"))
						MaxRxFragment = int.Parse(settings["max_rx_frag"]);
					if (settings.ContainsKey("max_tx_frag"))
						MaxTxFragment = int.Parse(settings["max_tx_frag"]);
					if (settings.ContainsKey("max_rx_frame"))
						MaxRxFrameSize = int.Parse(settings["max_rx_frame"]);
					if (settings.ContainsKey("max_tx_frame"))
						MaxTxFrameSize = int.Parse(settings["max_tx_frame"]);
					// All four sizes must lie in 14..2048; the check runs after all four have been
					// parsed.
					if ((MaxRxFragment < 14) || (MaxTxFragment < 14) || (MaxRxFrameSize < 14) || (MaxTxFrameSize < 14) ||
						(MaxRxFragment > 2048) ||
						(MaxTxFragment > 2048) || (MaxRxFrameSize > 2048) || (MaxTxFrameSize > 2048))
						throw new ArgumentException();
					// Unlike the optional keys above and below, this key and those through
					// auth_key are read without ContainsKey, so a missing key throws
					// KeyNotFoundException and ends the parsing.
					LinkConfigConfirmMode = int.Parse(settings["link_confirm_mode"]);
					if ((LinkConfigConfirmMode < 0) || (LinkConfigConfirmMode > 2)) throw new ArgumentException();
					TimerPoll = int.Parse(settings["timer_poll"]);
					if ((TimerPoll < 1) || (TimerPoll > 65535)) throw new ArgumentException();
					LinkConfirmTimeout = int.Parse(settings["link_confirm_timeout"]);
					MaxRetries = int.Parse(settings["max_retries"]);
					// Flags are stored as integers, and only the value 1 means true; 0, 2 or any
					// other number gives false.
					PermitMultiFrag = int.Parse(settings["multiple_fragment_response"]) == 1;
					RequireMultiFragConfirm = int.Parse(settings["multiple_fragment_confirm"]) == 1;
					AppLayerTimeout = int.Parse(settings["confirm_timeout"]);
					SelectTimeout = int.Parse(settings["select_timeout"]);
					EnableUnsolicited = int.Parse(settings["unsol"]) == 1;
					UnsolicitedReportAddresses = settings["default_master"];
					UnsolicitedClassMask = int.Parse(settings["unsol_class_mask"]);
					RequireAuthentication = int.Parse(settings["auth_enable"]) == 1;
					AuthUpdateKey = settings["auth_key"];
					if (settings.ContainsKey("synchISaGRAF"))
						SynchISaGRAF = int.Parse(settings["synchISaGRAF"]) == 1;
					if (settings.ContainsKey("SessionKeyTimeout"))
						SessionKeyTimeout = int.Parse(settings["SessionKeyTimeout"]);
					if (settings.ContainsKey("ReplyTimeout"))
						ReplyTimeout = int.Parse(settings["ReplyTimeout"]);
					// Keys maxNumberClass1..3 and maxDelayClass1..3 fill array slots 0..2; any
					// absent key keeps the default from Init.
					for (var j = 1; j <= 3; j++)
					{
						var s = "maxNumberClass" + j;
						if (settings.ContainsKey(s))
							MaxNumberEvents[j - 1] = int.Parse(settings[s]);
						s = "maxDelayClass" + j;
						if (settings.ContainsKey(s))
							MaxDelayTime[j - 1] = int.Parse(settings[s]);
					}
					if (settings.ContainsKey("bufferDepth"))
						BufferDepth = int.Parse(settings["bufferDepth"]);
					if (settings.ContainsKey("updateStaticValues"))
						UpdateStaticValues = int.Parse(settings["updateStaticValues"]) == 1;
					if (settings.ContainsKey("limitEventQueuing"))
						LimitEventQueuing = int.Parse(settings["limitEventQueuing"]) == 1;
					if (settings.ContainsKey("suppressMessageForwarding"))
						SuppressMessageForwarding = (int.Parse(settings["suppressMessageForwarding"]) == 1);
				} // end if (settings) {
			}
			catch (Exception)
			{
			}

			// This runs outside the try block, so the counts are computed even after a parsing
			// failure.
			var count = Info.Types.Length;
			for (var i = 0; i < count; i++)
			{
				// Counts consecutive point keys from index 0. For example, a description "Foo Bar"
				// is checked as "foo_bar[0]", "foo_bar[1]" and so on; if [0] and [1] exist but [2]
				// does not, the count is 2. Any index after the first gap is ignored.
				var k = 0;
				bool more;
				do
				{
					var s = ProtocolVarInfos.DnpTypes[i].Description.ToLower();
					s = s.Replace(' ', '_');
					s += "[" + k + "]";
					more = (settings != null) && settings.ContainsKey(s);
					if (more)
						k++;
				} while (more);
				NumVars[i] = k;
			}
			// Marks that NumVars came from the point counts rather than from defaults.
			NumVarsUsed = false;
		}

		/// <summary>
		/// Static, so every instance and the static KeyToSymbolName share the same type list.
		/// </summary>
		public static ProtocolVariableInfo Info
		{
			get { return ProtocolVarInfos.DnpInfo; }
		}

		/// <summary>
		/// Builds the full text configuration for one processor. Field values come first, then
		/// archive and point lines for each type, the archive totals, the mappings, the event
		/// settings and finally the per-class limits.
		/// </summary>
		public override string GetConfigText(Rtu rtu, int processorId, object generic)
		{
			var vars = new DnpVariables(rtu, processorId, this, _logger);
			vars.UpdateVariableCount();
			// A null data set skips all point and archive symbol lines, although the archive
			// totals are still written with counts of zero.
			IIsaGrafDataSet set = rtu.IsaGraf.FindIsaDataSet(processorId);
			var count = Info.Types.Length;
			var sb = new StringBuilder();
			var defSec = "protocol[8].";
			sb.Append("#DNP Configuration\n");
			string s = defSec + "max_tx_frag = " + MaxTxFragment + "\n";
			sb.Append(s);
			s = defSec + "max_tx_frame = " + MaxTxFrameSize + "\n";
			sb.Append(s);
			s = defSec + "max_rx_frag = " + MaxRxFragment + "\n";
			sb.Append(s);
			s = defSec + "max_rx_frame = " + MaxRxFrameSize + "\n";
			sb.Append(s);
			s = defSec + "link_confirm_mode = " + LinkConfigConfirmMode + "\n";
			sb.Append(s);
			s = defSec + "link_confirm_timeout = " + LinkConfirmTimeout + "\n";
			sb.Append(s);
			s = defSec + "max_retries = " + MaxRetries + "\n";
			sb.Append(s);
			s = defSec + "multiple_fragment_response = " + (PermitMultiFrag ? 1 : 0) + "\n";
			sb.Append(s);
			s = defSec + "multiple_fragment_confirm = " + (RequireMultiFragConfirm ? 1 : 0) + "\n";
			sb.Append(s);
			s = defSec + "timer_poll = " + TimerPoll + "\n";
			sb.Append(s);
			s = defSec + "confirm_timeout = " + AppLayerTimeout + "\n";
			sb.Append(s);
			s = defSec + "select_timeout = " + SelectTimeout + "\n";
			sb.Append(s);
			s = defSec + "unsol = " + (EnableUnsolicited ? 1 : 0) + "\n";
			sb.Append(s);
			s = defSec + "default_master = " + UnsolicitedReportAddresses + "\n";
			sb.Append(s);
			s = defSec + "unsol_class_mask = " + UnsolicitedClassMask + "\n";
			sb.Append(s);
			s = defSec + "auth_enable = " + (RequireAuthentication ? 1 : 0) + "\n";
			sb.Append(s);
			s = defSec + "auth_key = \"" + AuthUpdateKey + "\"\n";
			sb.Append(s);
			s = defSec + "authKeyTimeout = " + SessionKeyTimeout + "\n";
			sb.Append(s);
			s = defSec + "authReplyTimeout = " + ReplyTimeout + "\n";
			sb.Append(s);
			s = defSec + "bufferDepth = " + BufferDepth + "\n";
			sb.Append(s);
			s = defSec + "updateStaticValues = " + (UpdateStaticValues ? "1" : "0") + "\n";
			sb.Append(s);
			s = defSec + "limitEventQueuing = " + (LimitEventQueuing ? "1" : "0") + "\n";
			sb.Append(s);
			s = defSec + "suppressMessageForwarding = " + (SuppressMessageForwarding ? "1" : "0") + "\n";
			sb.Append(s);
		    s = defSec + "listenerPort = " + ListenDnpPort + "\n";
		    sb.Append(s);
		    s = defSec + "remoteServerPort = " + TransmitDnpPort + "\n";
		    sb.Append(s);
            sb.Append("\n");

			// Archiving lines appear only when the RTU parameter equals 1; the default 0 turns
			// them off.
			bool si = rtu.GetIntParam("dnpHourArchive", 0, processorId) == 1;
			bool sd = rtu.GetIntParam("dnpDayArchive", 0, processorId) == 1;

			var hourlyDays = rtu.GetIntParam("dnpHourlyDays", 7, processorId);
			var dailyDays = rtu.GetIntParam("dnpDailyDays", 7, processorId);
			// These counters run across all types, so the numbered archive symbol keys are unique
			// and increase from 1 through the whole output.
			var hourlyCount = 0;
			var dailyCount = 0;

			if (set != null)
			{
				var prefix = Info.Prefix;
				var rn = rtu.Number.Value;
				for (var i = 0; i < count; i++)
				{
					ProtocolTypeVarInfo vi = ProtocolVarInfos.DnpTypes[i];
					var sort = vi.Description.ToLower();
					sort = sort.Replace(' ', '_');
					// The key base matches the one the settings constructor counts, e.g.
					// "protocol[8].foo_bar[" for description "Foo Bar".
					var atlasDefSec = defSec + sort + "[";
					var symtypes = Info.GetRefDefTypes(vi, set);
					var rows = rtu.IsaGraf.MultiSym.Find(prefix, rn, vi, symtypes, processorId);
					// Point lines are collected here, per type, and appended only after all rows
					// of that type are processed, so any archive lines for that type appear ahead
					// of its point lines in the output.
					var ord = new RtuOrderedSymbolsModel();
					foreach (DataRow dr in rows)
					{
						var ts = new ToolboxSymbol(rtu, set, dr, _logger);
						var r = ts.GetRegister();
						// Symbols with a negative register produce neither a point line nor an
						// archive entry.
						if (r >= 0)
						{
							var pms = ts.DnpParams;
							var p = pms.FileParamString;
							s = atlasDefSec + r + "] = " + p + "\n";
							ord.Add(RtuProtocolType.SLAVE_DNP3, r, s);
							var stat = 0;
							// Maps the static variation to the value written in the archive line:
							// 1 or 3 gives 4, 2 or 4 gives 2, 5 gives 5, and any other value gives
							// 0.
							switch (pms.StaticVariation)
							{
								case 1:
								case 3:
									stat = 4;
									break;
								case 2:
								case 4:
									stat = 2;
									break;
								case 5:
									stat = 5;
									break;
							}
							if (pms.HourlyArchiving)
							{
								if (si)
								{
									hourlyCount++;
									// E.g. the third hourly symbol named X with variation 2 and
									// calculation option 1 yields "hourlyArchiveSymbol3 = X,2,1".
									s = "hourlyArchiveSymbol" + hourlyCount + " = " + ts.Name + "," + stat + "," + pms.HourlyCalcOption + "\n";
									sb.Append(s);
								}
							}
							if (pms.DailyArchiving)
							{
								if (sd)
								{
									dailyCount++;
									s = "dailyArchiveSymbol" + dailyCount + " = " + ts.Name + "," + stat + "," + pms.DailyCalcOption + "\n";
									sb.Append(s);
								}
							}
						}
					}
					// Appends this type's point lines in the order that RtuOrderedSymbolsModel
					// enumerates them.
					foreach (var ss in ord)
					{
						sb.Append(ss);
					}
				}
			} // end if (set) {

			// Totals follow all symbol lines, so each count equals the number of numbered entries
			// written above it.
			if (si)
			{
				s = "hourlyArchiveSymbols = " + hourlyCount + "\n";
				sb.Append(s);
				s = "hourlyArchivePeriod = " + hourlyDays + "\n";
				sb.Append(s);
			}
			if (sd)
			{
				s = "dailyArchiveSymbols = " + dailyCount + "\n";
				sb.Append(s);
				s = "dailyArchivePeriod = " + dailyDays + "\n";
				sb.Append(s);
			}

			// mappings

			for (var i = 0; i < Mapping.Count; i++)
			{
				// Mapping lines are numbered from 0 in list order, e.g. "protocol[8].mapping0 =
				// src:dest".
				s = defSec + "mapping" + i + " = " + Mapping[i].SrcStr + ":" + Mapping[i].DestStr + "\n";
				sb.Append(s);
			}

			// Event number and event time come from RTU parameters for this processor, with 0 when
			// they are unset.
			var en = rtu.GetIntParam("dnpEventNumber", 0, processorId);
			var et = rtu.GetIntParam("dnpEventTime", 0, processorId);
			s = defSec + "eventNumber = " + en + "\n";
			sb.Append(s);
			s = defSec + "eventTime = " + et + "\n";
			sb.Append(s);

			// Class i is written from array slot i - 1, so the keys match the maxNumberClass and
			// maxDelayClass names read by the settings constructor.
			for (var i = 1; i <= 3; i++)
			{
				s = defSec + "maxNumberClass" + i + " = " + MaxNumberEvents[i - 1] + "\n";
				sb.Append(s);
			}
			for (var i = 1; i <= 3; i++)
			{
				s = defSec + "maxDelayClass" + i + " = " + MaxDelayTime[i - 1] + "\n";
				sb.Append(s);
			}
			sb.Append("\n");

			return sb.ToString();
		}


		/// <summary>
		/// Converts a point key such as "foo_bar[3]" into a symbol name by finding the type whose
		/// lowercased, underscored description plus "[n]" equals the key exactly. It returns an
		/// empty string when no type matches. The name is always built for processor 0.
		/// </summary>
		public static string KeyToSymbolName(string key, Rtu rtu)
		{
			var nm = "";
			var count = Info.Types.Length;
			var i1 = GetKeyNum(key);
			for (var i = 0; i < count; i++)
			{
				var sort = ProtocolVarInfos.DnpTypes[i].Description.ToLower();
				sort = sort.Replace(' ', '_');
				var sk = sort + "[" + i1 + "]";
				if (sk == key)
				{
					nm = ToolboxSymbol.CreateName(ProtocolVarInfos.DnpInfo.Prefix, 0, ProtocolVarInfos.DnpTypes[i].Name, i1,
						rtu);
					break;
				}
			}
			return nm;
		}


		/// <summary>
		/// Reads every field from the parameter store by the name in its ProtParams slot, using
		/// that slot's default when the parameter is absent. Any exception is swallowed, leaving
		/// fields read before the failure updated and the rest unchanged.
		/// </summary>
		public override void Load(IProtocol prot)
		{
			var count = Info.Types.Length;
			try
			{
				MaxRxFragment = prot.GetIntParam(ProtParams[0].ParamName, (int) ProtParams[0].DefaultValue);
				MaxTxFragment = prot.GetIntParam(ProtParams[1].ParamName, (int) ProtParams[1].DefaultValue);
				MaxRxFrameSize = prot.GetIntParam(ProtParams[2].ParamName, (int) ProtParams[2].DefaultValue);
				MaxTxFrameSize = prot.GetIntParam(ProtParams[3].ParamName, (int) ProtParams[3].DefaultValue);
				LinkConfigConfirmMode = prot.GetIntParam(ProtParams[4].ParamName, (int) ProtParams[4].DefaultValue);
				// Slots 6 onward hold one NumVars count per type, in the order of Info.Types.
				TimerPoll = prot.GetIntParam(ProtParams[5].ParamName, (int) ProtParams[5].DefaultValue);
				for (var i = 0; i < count; i++)
				{
					NumVars[i] = prot.GetIntParam(ProtParams[6 + i].ParamName, (int) ProtParams[6 + i].DefaultValue);
				}
				// Set false first, but slot 34 below overwrites it with the stored value.
				NumVarsUsed = false;
				LinkConfirmTimeout = prot.GetIntParam(ProtParams[20].ParamName, (int) ProtParams[20].DefaultValue);
				MaxRetries = prot.GetIntParam(ProtParams[21].ParamName, (int) ProtParams[21].DefaultValue);
				PermitMultiFrag = prot.GetBoolParam(ProtParams[22].ParamName, (bool) ProtParams[22].DefaultValue);
				RequireMultiFragConfirm = prot.GetBoolParam(ProtParams[23].ParamName, (bool) ProtParams[23].DefaultValue);
				AppLayerTimeout = prot.GetIntParam(ProtParams[24].ParamName, (int) ProtParams[24].DefaultValue);
				SelectTimeout = prot.GetIntParam(ProtParams[25].ParamName, (int) ProtParams[25].DefaultValue);
				EnableUnsolicited = prot.GetBoolParam(ProtParams[26].ParamName, (bool) ProtParams[26].DefaultValue);
				UnsolicitedReportAddresses = prot.GetParam(ProtParams[27].ParamName, (string) ProtParams[27].DefaultValue);
				UnsolicitedClassMask = prot.GetIntParam(ProtParams[28].ParamName, (int) ProtParams[28].DefaultValue);
				RequireAuthentication = prot.GetBoolParam(ProtParams[29].ParamName, (bool) ProtParams[29].DefaultValue);
				// Read without a default, unlike the other parameters.
				AuthUpdateKey = prot.GetParam(ProtParams[30].ParamName);
				SynchISaGRAF = prot.GetBoolParam(ProtParams[31].ParamName, (bool) ProtParams[31].DefaultValue);
				SessionKeyTimeout = prot.GetIntParam(ProtParams[32].ParamName, (int) ProtParams[32].DefaultValue);
				ReplyTimeout = prot.GetIntParam(ProtParams[33].ParamName, (int) ProtParams[33].DefaultValue);
				NumVarsUsed = prot.GetBoolParam(ProtParams[34].ParamName, (bool) ProtParams[34].DefaultValue);
				// Slots 35..37 hold maxNumberClass1..3 and slots 38..40 hold maxDelayClass1..3.
				for (var i = 1; i <= 3; i++)
				{
					MaxNumberEvents[i - 1] = prot.GetIntParam(ProtParams[34 + i].ParamName, (int) ProtParams[34 + i].DefaultValue);
					MaxDelayTime[i - 1] = prot.GetIntParam(ProtParams[37 + i].ParamName, (int) ProtParams[37 + i].DefaultValue);
				}
				// The list is rebuilt from scratch, so mappings removed from the store do not
				// persist in memory; "mappingnum" gives the number of mappingN entries to read.
				Mapping.Clear();
				var en = prot.GetIntParam("mappingnum", 0);
				for (var i = 0; i < en; i++)
				{
					var map = new Pair<int, int>();
					var defSec = "mapping" + i + ".";
					map.Src = prot.GetIntParam(defSec + "address", 0);
					map.Dest = prot.GetIntParam(defSec + "offset", 0);
					Mapping.Add(map);
				}
				BufferDepth = prot.GetIntParam(ProtParams[41].ParamName, (int) ProtParams[41].DefaultValue);
				UpdateStaticValues = prot.GetBoolParam(ProtParams[42].ParamName, (bool) ProtParams[42].DefaultValue);
				LimitEventQueuing = prot.GetBoolParam(ProtParams[43].ParamName, (bool) ProtParams[43].DefaultValue);
				SuppressMessageForwarding = prot.GetBoolParam(ProtParams[44].ParamName, (bool) ProtParams[44].DefaultValue);
				ListenDnpPort = prot.GetIntParam(ProtParams[45].ParamName, (int) ProtParams[45].DefaultValue);
				TransmitDnpPort = prot.GetIntParam(ProtParams[46].ParamName, (int) ProtParams[46].DefaultValue);
			}
			catch (Exception)
			{
			}
		} // end public override void Load(Protocols.IProtocol prot) {


		/// <summary>
		/// Writes every field under the same ProtParams slot names that Load reads, so a Store
		/// followed by a Load keeps the values, with mappings written as numbered address/offset
		/// pairs.
		/// </summary>
		public override void Store(IProtocol prot)
		{
			var count = Info.Types.Length;
			prot.SetParam(ProtParams[0].ParamName, MaxRxFragment);
			prot.SetParam(ProtParams[1].ParamName, MaxTxFragment);
			prot.SetParam(ProtParams[2].ParamName, MaxRxFrameSize);
			prot.SetParam(ProtParams[3].ParamName, MaxTxFrameSize);
			prot.SetParam(ProtParams[4].ParamName, LinkConfigConfirmMode);
			prot.SetParam(ProtParams[5].ParamName, TimerPoll);
			for (var i = 0; i < count; i++)
			{
				prot.SetParam(ProtParams[6 + i].ParamName, NumVars[i]);
			}
			prot.SetParam(ProtParams[20].ParamName, LinkConfirmTimeout);
			prot.SetParam(ProtParams[21].ParamName, MaxRetries);
			prot.SetParam(ProtParams[22].ParamName, PermitMultiFrag);
			prot.SetParam(ProtParams[23].ParamName, RequireMultiFragConfirm);
			prot.SetParam(ProtParams[24].ParamName, AppLayerTimeout);
			prot.SetParam(ProtParams[25].ParamName, SelectTimeout);
			prot.SetParam(ProtParams[26].ParamName, EnableUnsolicited);
			prot.SetParam(ProtParams[27].ParamName, UnsolicitedReportAddresses);
			prot.SetParam(ProtParams[28].ParamName, UnsolicitedClassMask);
			prot.SetParam(ProtParams[29].ParamName, RequireAuthentication);
			prot.SetParam(ProtParams[30].ParamName, AuthUpdateKey);
			prot.SetParam(ProtParams[31].ParamName, SynchISaGRAF);
			prot.SetParam(ProtParams[32].ParamName, SessionKeyTimeout);
			prot.SetParam(ProtParams[33].ParamName, ReplyTimeout);
			prot.SetParam(ProtParams[34].ParamName, NumVarsUsed);
			for (var i = 1; i <= 3; i++)
			{
				prot.SetParam(ProtParams[34 + i].ParamName, MaxNumberEvents[i - 1]);
				prot.SetParam(ProtParams[37 + i].ParamName, MaxDelayTime[i - 1]);
			}
			for (var i = 0; i < Mapping.Count; i++)
			{
				var defSec = "mapping" + i + ".";
				prot.SetIntParam(defSec + "address", Mapping[i].Src);
				prot.SetIntParam(defSec + "offset", Mapping[i].Dest);
			}
			// The count is written after the entries, and Load uses it to decide how many mappingN
			// entries to read back.
			prot.SetIntParam("mappingnum", Mapping.Count);
			prot.SetParam(ProtParams[41].ParamName, BufferDepth);
			prot.SetParam(ProtParams[42].ParamName, UpdateStaticValues);
			prot.SetParam(ProtParams[43].ParamName, LimitEventQueuing);
			prot.SetParam(ProtParams[44].ParamName, SuppressMessageForwarding);
			prot.SetParam(ProtParams[45].ParamName, ListenDnpPort);
			prot.SetParam(ProtParams[46].ParamName, TransmitDnpPort);
		} // end public override void Store(Protocols.IProtocol prot) {


		/// <summary>
		/// Sets each field's default and records it in ProtParams together with its name and
		/// description. Slots 0..5 hold sizes and timing, 6 onward one NumVars count per type,
		/// 20..33 the link, application, unsolicited and authentication settings, 34 NumVarsUsed,
		/// 35..40 the class limits, and 41..46 the remaining options.
		/// </summary>
		private void Init()
		{
			var count = Info.Types.Length;
			NumVars = new int[count];
			ProtParams = new ProtocolParam[NUMITEMS];
			// Slots that no assignment below fills, such as NumVars positions beyond the type
			// count, stay null.
			for (var i = 0; i < NUMITEMS; i++)
			{
				ProtParams[i] = null;
			}

			// Each field is assigned before its ProtocolParam is created, so the recorded default
			// equals the field's starting value.
			MaxRxFragment = 1024;
			ProtParams[0] = new ProtocolParam("MaxRxFragment", MaxRxFragment,
				"Maximum number of application layer data bytes in a transport layer fragment");
			MaxTxFragment = 2048;
			ProtParams[1] = new ProtocolParam("MaxTxFragment", MaxTxFragment,
				"Maximum number of application layer data bytes in a transport layer fragment");
			MaxRxFrameSize = 292;
			ProtParams[2] = new ProtocolParam("MaxRxFrameSize", MaxRxFrameSize,
				"Maximum number of bytes received in a frame, including all header and control bytes");
			MaxTxFrameSize = 292;
			ProtParams[3] = new ProtocolParam("MaxTxFrameSize", MaxTxFrameSize,
				"Maximum number of bytes transmitted in a frame, including all header and control bytes");
			LinkConfigConfirmMode = 0;
			ProtParams[4] = new ProtocolParam("linkCfg.confirm", LinkConfigConfirmMode, "When to ask for link layer confirmations");
			TimerPoll = 100;
			ProtParams[5] = new ProtocolParam("TimerPoll", TimerPoll, "Time between calls to timer check routines");
			// Parameter names use the type's Name, e.g. "NumVarsFoo", while the settings keys use
			// the lowercased description.
			for (var i = 0; i < count; i++)
			{
				ProtParams[6 + i] = new ProtocolParam("NumVars" + Info.Types[i].Name, 0,
					"Number of DNP variables of type " + Info.Types[i].Name);
			}
			LinkConfirmTimeout = 10000;
			ProtParams[20] = new ProtocolParam("linkCfg.timeout", LinkConfirmTimeout,
				"Link confirmation timeout (in milliseconds for confirmation of link-level messages)");
			MaxRetries = 3;
			ProtParams[21] = new ProtocolParam("MaxRetries", MaxRetries, "Maximum retries");
			PermitMultiFrag = true;
			ProtParams[22] = new ProtocolParam("PermitMultiFrag", PermitMultiFrag, "Permit multi-fragment responses ");
			RequireMultiFragConfirm = true;
			ProtParams[23] = new ProtocolParam("RequireMultiFragConfirm", RequireMultiFragConfirm,
				"Require application confirmations for non-final fragments of a multi-fragment response");
			AppLayerTimeout = 10000;
			ProtParams[24] = new ProtocolParam("AppLayerTimeout", AppLayerTimeout, "Application layer confirmation timeout");
			SelectTimeout = 10000;
			ProtParams[25] = new ProtocolParam("SelectTimeout", SelectTimeout, "Select timeout ");
			EnableUnsolicited = false;
			ProtParams[26] = new ProtocolParam("EnableUnsolicited", EnableUnsolicited, "Enable unsolicited reporting");
			UnsolicitedReportAddresses = "1";
			ProtParams[27] = new ProtocolParam("UnsolicitedReportAddress", UnsolicitedReportAddresses,
				"Unsolicited reporting destination device address");
			UnsolicitedClassMask = 7;
			ProtParams[28] = new ProtocolParam("UnsolicitedClassMask", UnsolicitedClassMask, "Unsolicited reporting class mask");
			RequireAuthentication = false;
			ProtParams[29] = new ProtocolParam("RequireAuthentication", RequireAuthentication, "Require authentication for critical functions");
			AuthUpdateKey = "00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00";
			ProtParams[30] = new ProtocolParam("AuthenticationKey", AuthUpdateKey, "Authentication key");
			SynchISaGRAF = false;
			ProtParams[31] = new ProtocolParam("SynchISaGRAF", SynchISaGRAF, "Synchronize hardware I/O mapped DNP3 points with ISaGRAF symbols");
			SessionKeyTimeout = 30;
			ProtParams[32] = new ProtocolParam("SessionKeyTimeout", SessionKeyTimeout, "Session key timeout (minutes)");
			ReplyTimeout = 2;
			ProtParams[33] = new ProtocolParam("ReplyTimeout", ReplyTimeout, "Reply timeout (seconds)");
			NumVarsUsed = true;
			ProtParams[34] = new ProtocolParam("NumVarsUsed", NumVarsUsed, "");
			// Every class starts with a limit of 1 event and a delay of 0.
			for (var i = 1; i <= 3; i++)
			{
				MaxNumberEvents[i - 1] = 1;
				ProtParams[34 + i] = new ProtocolParam("maxNumberClass" + i, MaxNumberEvents[i - 1], "");
				MaxDelayTime[i - 1] = 0;
				ProtParams[37 + i] = new ProtocolParam("maxDelayClass" + i, MaxDelayTime[i - 1], "");
			}
			BufferDepth = 10000;
			ProtParams[41] = new ProtocolParam("bufferDepth", BufferDepth, "");
			UpdateStaticValues = false;
			ProtParams[42] = new ProtocolParam("updateStaticValues", UpdateStaticValues, "");
			LimitEventQueuing = false;
			ProtParams[43] = new ProtocolParam("limitEventQueuing", LimitEventQueuing, "");
			SuppressMessageForwarding = false;
			ProtParams[44] = new ProtocolParam("suppressMessageForwarding", SuppressMessageForwarding, "");
			ListenDnpPort = 20000;
			ProtParams[45] = new ProtocolParam("ListenDnpPort", ListenDnpPort, "");
			TransmitDnpPort = 20000;
			ProtParams[46] = new ProtocolParam("TransmitDnpPort", TransmitDnpPort, "");
		}
	}
}
