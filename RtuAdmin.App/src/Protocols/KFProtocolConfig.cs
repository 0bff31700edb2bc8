/*
 * Holds per-RTU protocol settings: two register-variable generation flags and a bitmask of
 * register blocks to update. Initialise sets the defaults and builds the ProtParams table. Its
 * third entry exists only when the application name contains "Toolbox" or developer mode is shown,
 * and Load, Store and GetConfigText repeat that same check before using the block mask. Load and
 * Store copy values between the fields and an IProtocol using the ProtParams names. GetConfigText
 * writes the mask as a config line only when it differs from the all-blocks default.
 */
using System;
using RtuAdmin.App.Framework;

namespace RtuAdmin.App.Protocols
{
	public class KFProtocolConfig : ProtocolConfig
	{
		/// <summary>
		/// Only the sign bit is set; any mask with this bit set means every block is updated, so no
		/// updateBlocks line is written.
		/// </summary>
		public const int UpdateAllRegisterBlocks = int.MinValue; //0x80000000;

		public bool GenerateLocalRegVar;
		public bool GenerateNetworkRegVar;
		public int UpdateRegisterBlockFlags;

		public KFProtocolConfig()
		{
			Initialise();
		}

		public KFProtocolConfig(Rtu rtu, System.Collections.Generic.Dictionary<string, string> settings)
		{
			Initialise();
			try
			{
				if (settings != null)
					if (settings.ContainsKey("updateBlocks"))
					{
						// A missing key keeps the Initialise default; an unparsable value throws
						// before assignment, and the empty catch below leaves the default in
						// place.
						UpdateRegisterBlockFlags = int.Parse(settings["updateBlocks"]);
					}
			}
			catch (Exception)
			{
			}
		}

		public override string GetConfigText(Rtu rtu, int processorId, object generic)
		{
			var configText = string.Empty;
			if (ToolboxApplication.Brand.ApplicationName.Contains("Toolbox") || ToolboxApplication.ShowDeveloper)
			{
				// Example: a mask of 5 gives 5 & int.MinValue = 0 and emits "updateBlocks = 5";
				// int.MinValue, or any other negative mask, emits an empty string.
				if ((UpdateRegisterBlockFlags & UpdateAllRegisterBlocks) == 0)
				{
					configText = "#" + ToolboxApplication.Brand.BaseProtocol + " Configuration\n" + "protocol[" + 1 + "].updateBlocks = " + UpdateRegisterBlockFlags + "\n\n";
				}
			}
			return configText;
		}

		public void Initialise()
		{
			GenerateLocalRegVar = false;
			GenerateNetworkRegVar = false;
			UpdateRegisterBlockFlags = UpdateAllRegisterBlocks;

			if (ToolboxApplication.Brand.ApplicationName.Contains("Toolbox") || ToolboxApplication.ShowDeveloper)
			{
				ProtParams = new RtuAdmin.Framework.Protocols.ProtocolParam[3];
				ProtParams[2] = new RtuAdmin.Framework.Protocols.ProtocolParam("UpdateRegisterBlockFlags", UpdateAllRegisterBlocks, "");
			}
			else
			{
				ProtParams = new RtuAdmin.Framework.Protocols.ProtocolParam[2];
			}

			ProtParams[0] = new RtuAdmin.Framework.Protocols.ProtocolParam("GenerateLocalRegVar", GenerateLocalRegVar, "");
			ProtParams[1] = new RtuAdmin.Framework.Protocols.ProtocolParam("GenerateNetworkRegVar", GenerateNetworkRegVar, "");
		}

		public override void Load(RtuAdmin.Framework.Protocols.IProtocol prot)
		{
			GenerateLocalRegVar = prot.GetBoolParam(ProtParams[0].ParamName, (bool)ProtParams[0].DefaultValue);
			GenerateNetworkRegVar = prot.GetBoolParam(ProtParams[1].ParamName, (bool)ProtParams[1].DefaultValue);
			if (ToolboxApplication.Brand.ApplicationName.Contains("Toolbox") || ToolboxApplication.ShowDeveloper)
			{
				UpdateRegisterBlockFlags = prot.GetIntParam(ProtParams[2].ParamName, (int)ProtParams[2].DefaultValue);
			}
		}

		public override void Store(RtuAdmin.Framework.Protocols.IProtocol prot)
		{
			prot.SetParam(ProtParams[0].ParamName, GenerateLocalRegVar);
			prot.SetParam(ProtParams[1].ParamName, GenerateNetworkRegVar);
			if (ToolboxApplication.Brand.ApplicationName.Contains("Toolbox") || ToolboxApplication.ShowDeveloper)
			{
				prot.SetParam(ProtParams[2].ParamName, UpdateRegisterBlockFlags);
			}
		}
	}
}
