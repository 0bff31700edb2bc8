/*
 * Maps function code numbers to display names, filled once by the constructor through Setup. Many
 * codes are listed twice, as the plain code and the code plus 128 (30 and 158 both give
 * ColdStart), so either form names the same function. Lookup is by enum value or by the code byte
 * of a full packet.
 */
using System.Collections.Generic;

namespace Zalnemex.Protocols.Kf.KFPackets
{
	public class KfFuncNames : Dictionary<int, string>
	{
		public KfFuncNames()
		{
			Setup();
		}

		/// <summary>
		/// Falls back to the enum member name for codes with no entry.
		/// </summary>
		public string Get(KFFuncCodes code)
		{
			var n = (int)code;
			if (ContainsKey(n))
			{
				return this[n];
			}
			return code.ToString();
		}

		/// <summary>
		/// Reads the function code at byte 6, so null packets, packets of 6 bytes or fewer, and
		/// unknown codes give an empty string.
		/// </summary>
		public string Get(byte[] fullPacket)
		{
			string retType = "";
			if (fullPacket != null && fullPacket.Length > 6)
			{
				var n = (int)fullPacket[6];
				if (ContainsKey(n))
				{
					retType = this[n];
				}
			}
			return retType;
		}

		/// <summary>
		/// Dictionary.Add throws on a repeated key, so calling Setup again on a filled instance
		/// fails, and each code here must be unique.
		/// </summary>
		public void Setup()
		{
			Add(0, "SimpleAck");
			Add(128, "SimpleAck");
			Add(1, "NegativeAck");
			Add(129, "NegativeAck");
			Add(12, "GetDataBlocks");
			Add(13, "SendDataBlocks");
			Add(14, "CheckRTUUpdate");
			Add(15, "SendRTUUpdate");
			Add(16, "GetMultiData");
			Add(17, "SendMultiData");
			Add(18, "GetMultiNWData");
			Add(19, "SendMultiNWData");
			Add(26, "ReqRTUUpdate");
			Add(30, "ColdStart");
			Add(158, "ColdStart");
			Add(31, "WarmStart");
			Add(159, "WarmStart");
			Add(34, "ReqRTUStatus");
			Add(162, "ReqRTUStatus");
			Add(35, "SendRTUStatus");
			Add(163, "SendRTUStatus");
			Add(36, "SetRTC");
			Add(164, "SetRTC");
			Add(40, "GetDiagInfo");
			Add(168, "GetDiagInfo");
			Add(41, "SendDiagInfo");
			Add(169, "SendDiagInfo");
			Add(51, "CarrierTest");
			Add(179, "CarrierTest");
			Add(55, "SyncClock");
			Add(183, "SyncClock");
			Add(60, "CommsAnalyser");
			Add(188, "CommsAnalyser");
			Add(65, "DialSite");
			Add(193, "DialSite");
			Add(66, "HangupPort");
			Add(194, "HangupPort");
			Add(80, "ReqEventLog");
			Add(81, "SendEventLog");
			Add(70, "SendFile");
			Add(71, "ReqFile");
			// Codes 132 to 138 have no paired form.
			Add(132, "GetNamedVariable");
			Add(133, "SendNamedVariable");
			Add(134, "SetNamedVariable");
			Add(135, "ReqModuleInfo");
			Add(136, "SendModuleInfo");
			Add(137, "ReqIOValues");
			Add(138, "SendIOValues");
			Add(210, "ClearEventLog");
			Add(211, "GetNumEvents");
			Add(212, "SendEventNum");
			Add(213, "GetEventsStart");
			Add(214, "GetEventsMore");
			Add(215, "SendEvents");
			Add(216, "GetEventsEnd");
			Add(224, "SendDataToFileStart");
			Add(225, "AckSendDataToFileStart");
			Add(226, "SendDataToFile");
			Add(227, "AckSendDataToFile");
			Add(228, "SendDataToFileVerify");
			Add(229, "AckSendDataToFileVerify");
			Add(230, "ReqFileStart");
			Add(231, "AckReqFileStart");
			Add(232, "ReqFileData");
			Add(233, "AckReqFileData");
			Add(240, "GetEventLog");
			Add(241, "SendEventLog");	
			Add(234, "ReqRtuCommStats");	
			Add(235, "SendRtuCommStats");	
			Add(236, "ReqCommsAnalyser");
			Add(237, "SendCommsAnalyser");	
			Add(242, "ActivateConfig");
			Add(245, "ReqRTUStatusDiscovery");
		}
	}
}
