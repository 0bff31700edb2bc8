/*
 * Holds the DNP3 master settings and moves them between three forms. A constructor reads a
 * key/value settings dictionary, GetConfigText writes a text block of protocol lines, and Load and
 * Store read and write an IProtocol parameter store. Init sets the defaults and fills ProtParams,
 * whose entries give Load and Store their parameter names and defaults by fixed index, so both
 * constructors call it first. Indices 0 to 7 map in order to the four size limits, the confirm
 * mode, the confirm timeout, the retry count and the ISaGRAF sync flag.
 */
using System;
using System.Collections.Generic;
using System.Text;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Isagraf;
using RtuAdmin.App.Utilities;
using RtuAdmin.Framework.Protocols;

#pragma warning disable 1591

namespace RtuAdmin.App.Protocols
{
	public class DnpMasterProtocolConfig : ProtocolConfig
	{
		/// <summary>
		/// The settings constructor accepts 0 to 2; Init sets 2.
		/// </summary>
		public int LinkConfigConfirmMode;

		public int LinkConfirmTimeout;

		public int MaxRetries;

		public int MaxRxFragment;

		public int MaxRxFrameSize;

		public int MaxTxFragment;

		public int MaxTxFrameSize;

		public bool SynchISaGRAF;

		private readonly int NUMITEMS = 9;

		public DnpMasterProtocolConfig()
		{
			Init();
		}

		/// <summary>
		/// A key missing from settings leaves its Init default. Reading stops at the first
		/// exception, which is caught and discarded. Values assigned before it remain, and later
		/// keys are not read.
		/// </summary>
		public DnpMasterProtocolConfig(Rtu rtu, Dictionary<string, string> settings)
		{
			Init();
			try
			{
				if (settings.ContainsKey("max_rx_frag"))
				{
					MaxRxFragment = Int32.Parse(settings["max_rx_frag"]);
				}
				if (settings.ContainsKey("max_tx_frag"))
				{
					MaxTxFragment = Int32.Parse(settings["max_tx_frag"]);
				}
				if (settings.ContainsKey("max_rx_frame"))
				{
					MaxRxFrameSize = Int32.Parse(settings["max_rx_frame"]);
				}
				if (settings.ContainsKey("max_tx_frame"))
				{
					MaxTxFrameSize = Int32.Parse(settings["max_tx_frame"]);
				}
				// Each of the four sizes must lie in 14 to 2048 inclusive. The check runs after
				// assignment, so max_rx_frame = 10 is stored and then rejected, and the confirm
				// mode, timeout, retries and sync flag keep their defaults.
				if (MaxRxFragment < 14 || MaxTxFragment < 14 || MaxRxFrameSize < 14 || MaxTxFrameSize < 14 || 
                    MaxRxFragment > 2048 || MaxTxFragment > 2048 || MaxRxFrameSize > 2048 || MaxTxFrameSize > 2048)
				{
					throw new ArgumentException();
				}
				if (settings.ContainsKey("link_confirm_mode"))
				{
					LinkConfigConfirmMode = Int32.Parse(settings["link_confirm_mode"]);
				}
				// Checked even when the key is absent; the default of 2 passes.
				if (LinkConfigConfirmMode < 0 || LinkConfigConfirmMode > 2)
				{
					throw new ArgumentException();
				}
				if (settings.ContainsKey("link_confirm_timeout"))
				{
					LinkConfirmTimeout = Int32.Parse(settings["link_confirm_timeout"]);
				}
				if (settings.ContainsKey("max_retries"))
				{
					MaxRetries = Int32.Parse(settings["max_retries"]);
				}
				if (settings.ContainsKey("synchISaGRAF"))
				{
					var sync = settings["synchISaGRAF"].Trim();
					// 1 gives true and 0 gives false. Other text goes to Boolean.Parse, which
					// takes true or false in any case. Text such as yes throws, the exception is
					// swallowed, and the flag stays false.
					SynchISaGRAF = sync == "1" || (sync != "0" && Boolean.Parse(sync));
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Each line has the form protocol[N].key = value, where N is the integer value of
		/// ProtocolCategory.Dnp3Master. The keys match those the settings constructor reads. A
		/// blank line ends the block.
		/// </summary>
		public override string GetConfigText(Rtu rtu, int processorId, object generic)
		{
			rtu.IsaGraf.FindIsaDataSet(processorId);
			var text = new StringBuilder();
			var protocolLine = "protocol["+(int) DataSource.ProtocolCategory.Dnp3Master+"].";
			text.Append("#DNP Master Configuration\n");
			// The receive and transmit fragment and frame sizes are all written.
			string line = protocolLine + "max_rx_frag = " + MaxRxFragment + "\n";
			text.Append(line);
			line = protocolLine + "max_tx_frag = " + MaxTxFragment + "\n";
			text.Append(line);
			line = protocolLine + "max_rx_frame = " + MaxRxFrameSize + "\n";
			text.Append(line);
			line = protocolLine + "max_tx_frame = " + MaxTxFrameSize + "\n";
			text.Append(line);
			line = protocolLine + "link_confirm_mode = " + LinkConfigConfirmMode + "\n";
			text.Append(line);
			line = protocolLine + "link_confirm_timeout = " + LinkConfirmTimeout + "\n";
			text.Append(line);
			line = protocolLine + "max_retries = " + MaxRetries + "\n";
			text.Append(line);
			// The flag is written as 1 or 0, which the settings constructor accepts along with
			// true or false.
			line = protocolLine + "synchISaGRAF = " + (SynchISaGRAF ? "1" : "0") + "\n";
			text.Append(line);
			text.Append("\n");
			return text.ToString();
		}

		/// <summary>
		/// Names and defaults come from ProtParams, so Init must have run. An exception stops
		/// loading, and fields read before it keep their new values.
		/// </summary>
		public override void Load(IProtocol prot)
		{
			try
			{
				MaxRxFragment = prot.GetIntParam(ProtParams[0].ParamName, (int) ProtParams[0].DefaultValue);
				MaxTxFragment = prot.GetIntParam(ProtParams[1].ParamName, (int) ProtParams[1].DefaultValue);
				MaxRxFrameSize = prot.GetIntParam(ProtParams[2].ParamName, (int) ProtParams[2].DefaultValue);
				MaxTxFrameSize = prot.GetIntParam(ProtParams[3].ParamName, (int) ProtParams[3].DefaultValue);
				LinkConfigConfirmMode = prot.GetIntParam(ProtParams[4].ParamName, (int) ProtParams[4].DefaultValue);
				LinkConfirmTimeout = prot.GetIntParam(ProtParams[5].ParamName, (int) ProtParams[5].DefaultValue);
				MaxRetries = prot.GetIntParam(ProtParams[6].ParamName, (int) ProtParams[6].DefaultValue);
				SynchISaGRAF = prot.GetBoolParam(ProtParams[7].ParamName, (Boolean)ProtParams[7].DefaultValue);
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Writes the same eight names that Load reads. No range check is applied here.
		/// </summary>
		public override void Store(IProtocol prot)
		{
			prot.SetParam(ProtParams[0].ParamName, MaxRxFragment);
			prot.SetParam(ProtParams[1].ParamName, MaxTxFragment);
			prot.SetParam(ProtParams[2].ParamName, MaxRxFrameSize);
			prot.SetParam(ProtParams[3].ParamName, MaxTxFrameSize);
			prot.SetParam(ProtParams[4].ParamName, LinkConfigConfirmMode);
			prot.SetParam(ProtParams[5].ParamName, LinkConfirmTimeout);
			prot.SetParam(ProtParams[6].ParamName, MaxRetries);
			prot.SetParam(ProtParams[7].ParamName, SynchISaGRAF);
		}

		/// <summary>
		/// Each field is assigned before its ProtocolParam so that the parameter's default equals
		/// that value. Every call replaces ProtParams with a new array.
		/// </summary>
		private void Init()
		{
			ProtParams = new ProtocolParam[NUMITEMS];
			MaxRxFragment = 1024;
			ProtParams[0] = new ProtocolParam("MaxRxFragment", MaxRxFragment, "Maximum number of application layer data bytes in a transport layer fragment");
			MaxTxFragment = 2048;
			ProtParams[1] = new ProtocolParam("MaxTxFragment", MaxTxFragment, "Maximum number of application layer data bytes in a transport layer fragment");
			MaxRxFrameSize = 292;
			ProtParams[2] = new ProtocolParam("MaxRxFrameSize", MaxRxFrameSize, "Maximum number of bytes received in a frame, including all header and control bytes");
			MaxTxFrameSize = 292;
			ProtParams[3] = new ProtocolParam("MaxTxFrameSize", MaxTxFrameSize, "Maximum number of bytes transmitted in a frame, including all header and control bytes");
			LinkConfigConfirmMode = 2;
			ProtParams[4] = new ProtocolParam("linkCfg.confirm", LinkConfigConfirmMode, "When to ask for link layer confirmations");
			LinkConfirmTimeout = 10000;
			ProtParams[5] = new ProtocolParam("linkCfg.timeout", LinkConfirmTimeout, "Link confirmation timeout (in milliseconds for confirmation of link-level messages)");
			MaxRetries = 3;
			ProtParams[6] = new ProtocolParam("MaxRetries", MaxRetries, "Maximum retries");
			SynchISaGRAF = false;
			ProtParams[7] = new ProtocolParam("SynchISaGRAF", SynchISaGRAF, "Synchronize hardware I/O mapped DNP3 points with ISaGRAF symbols");
		}
	}
}
