/*
 * Decodes DNP3 frames for display. IsThisProtocol recognises a frame by its two start bytes, and
 * PacketName joins the link-layer function from the control byte, the application function name
 * and, for Read and Response, the first object group and variation. Names come from two static
 * dictionaries that the first constructor fills and every instance then shares. Every getter reads
 * the packet currently loaded through the base class, so a packet must be set before its
 * properties are read. Short packets give empty or null name parts rather than exceptions in the
 * name methods.
 */
using System;
using System.Collections.Generic;
using Zalnemex.Utilities;


namespace RtuAdmin.App.Protocols.Parsers
{
    public class DnpParser : ProtocolParser
    {
        /// <summary>
        /// Length of the DNP3 link header, and IsThisProtocol rejects anything shorter. Its value
        /// 10 is also used as the key 0x0a in both name tables.
        /// </summary>
        public const int MESSAGEHEADERLEN = 10;
        /// <summary>
        /// Its value 18 is used as the key 0x12 in the application function table.
        /// </summary>
        public const int OBJECTLEN        = 18;
        /// <summary>
        /// These two application function codes are the only ones GetAppLayerDetails decodes
        /// further.
        /// </summary>
        public const int READ              = 0x01;
        public const int RESPONSE          = 0x81;


        /// <summary>
        /// Fills the shared tables. The Count guards inside make later constructions skip the Adds,
        /// which would otherwise throw on duplicate keys.
        /// </summary>
        public DnpParser()
        {
            _protocolName = "DNP3";
            SetupAppLayerFuncCodes();
            SetupObjectNames();
        }


        /// <summary>
        /// The result always starts with the link-layer name, which is empty for packets of three
        /// bytes or fewer. The application name is appended only when byte 12 is a known code, and
        /// details only after that and only for Read or Response. For example, a Read frame gives
        /// the link name, then Read with its code in hex, then the object text.
        /// </summary>
        public override string PacketName
        {
            get
            {
                string packetName = GetLinkLayerFunctionName();
                string appLayerName = GetAppLayerFunctionName();
                string appLayerDetails = GetAppLayerDetails();

                if (appLayerName != null)
                {
                    packetName += ", " + appLayerName;
                    if (appLayerDetails != null)
                    {
                        packetName += ", " + appLayerDetails;
                    }
                }

                return packetName;
            }
        }


        /// <summary>
        /// Source address is little-endian in bytes 6 and 7: the bytes 0x0A and 0x01 give 10 +
        /// 1*256 = 266.
        /// </summary>
        public override int SourceRtu
        {
            get
            {
                int sourceRtu = (_packet[6] + (_packet[7] * 256));
                return sourceRtu;
            }
        }


        /// <summary>
        /// Destination address, little-endian in bytes 4 and 5, combined the same way as SourceRtu.
        /// </summary>
        public override int TargetRtu
        {
            get
            {
                int targetRtu = (_packet[4] + (_packet[5] * 256));
                return targetRtu;
            }
        }


        /// <summary>
        /// Byte 12 follows the ten header bytes, the transport byte and the application control
        /// byte. A Read request's first object header follows at 13. A Response carries two
        /// internal indication bytes first, so its object header sits at 15. Any other code,
        /// including -1 for short packets, gives null.
        /// </summary>
        public string GetAppLayerDetails()
        {
            string details = null;
            int code = GetAppLayerFunctionCode();

            switch(code)
            {
                case READ:
                    details = GetObjectVariation(13);       // appl layer func code: data obj index + 1
                    break;

                case RESPONSE:
                    details = GetObjectVariation(15);       // appl layer func code: data obj index + 3
                    break;
            }

            return details;
        }


        public int GetAppLayerFunctionCode()
        {
            // -1 marks a packet too short to hold byte 12. It matches no table key, so the name
            // and details methods then return null.
            int appLayerCode = -1;

            if (_packet != null  &&  _packet.Length > 12)
            {
                appLayerCode = _packet[12]; 
            }

            return appLayerCode;
        }


        public string GetAppLayerFunctionName()
        {
            int appLayerCode = GetAppLayerFunctionCode();
            string packetName = null;

            // Codes outside the table, including -1, give null, so PacketName stops after the link
            // part.
            if (_appLayerFuncCodes.ContainsKey(appLayerCode))
            {
                packetName = _appLayerFuncCodes[appLayerCode] + " (0x" + Utilities.StringUtil.ByteToHexString((byte)appLayerCode) + ")";
            }

            return packetName;
        }


        /// <summary>
        /// The control byte at index 3 holds the link function in its low four bits and the primary
        /// (request) flag in bit 0x40. Requests and responses reuse the same numbers, so the flag
        /// picks which list applies. For control byte 0xC4 the flag is set and the code is 4,
        /// giving Unconfirmed User Data. The hex of the whole control byte, not just the code, is
        /// then appended.
        /// </summary>
        public string GetLinkLayerFunctionName()
        {
            // Stays empty when the packet has no control byte, so PacketName then begins with an
            // empty string.
            string packetName = "";

            if (_packet != null  &&  _packet.Length > 3)
            {
                int  code  = _packet[3] & 0x0F;
                bool isReq = ((_packet[3] & 0x40) != 0);

                if (isReq)
                {
                    // request
                    switch(code)
                    {
                        case 0: packetName = "Reset Link States"; break;
                        case 1: packetName = "Reset User (Obsolete)"; break;
                        case 2: packetName = "Test Link States"; break;
                        case 3: packetName = "Confirmed User Data"; break;
                        case 4: packetName = "Unconfirmed User Data"; break;
                        case 9: packetName = "Request Link Status"; break;
                        default: packetName = "Unknown State"; break;
                    }
                }
                else
                {
                    // response
                    switch(code)
                    {
                        case 0:  packetName = "Acknowledge";    break;
                        case 1:  packetName = "Negative Ack";    break;
                        case 11: packetName = "Link Status"; break;
                        case 14: packetName = "Not Functioning"; break;
                        case 15: packetName = "Not Supported"; break;
                        default: packetName = "Unknown Code"; break;
                    }
                }

                packetName += " (0x" + Utilities.StringUtil.ByteToHexString(_packet[3]) + ")";
            }

            return packetName;
        }


        /// <summary>
        /// Looks the group number up in _objectNames and appends it in hex. Groups not in the table
        /// return null.
        /// </summary>
        public string GetObjectName(int objectNumber)
        {
            string packetName = null;

            if (_objectNames.ContainsKey(objectNumber))
            {
                packetName = _objectNames[objectNumber] + " (0x" + Utilities.StringUtil.ByteToHexString((byte)objectNumber) + ")";
            }

            return packetName;
        }


        /// <summary>
        /// A frame needs at least the ten header bytes, then the DNP3 start bytes 0x05 0x64. The
        /// incomplete flag plays no part here.
        /// </summary>
        public override bool IsThisProtocol(bool incomplete)
        {
            if (_packet == null  ||  _packet.Length < MESSAGEHEADERLEN)
            {
                return false;
            }

            if (_packet[0] == 0x05  &&  _packet[1] == 0x64)
            {
                return true;
            }

            return false;
        }

        
        /// <summary>
        /// The length check requires both bytes at startIndex and startIndex + 1 to be present.
        /// Unknown object numbers yield "object: "
        /// followed by null, which concatenates as empty.
        /// </summary>
        private string GetObjectVariation(int startIndex)
        {
            string details = null;

            if (_packet != null  &&  _packet.Length > startIndex + 1)
            {
                byte obj = _packet[startIndex];
                byte variation = _packet[startIndex + 1];
                string objName = GetObjectName(obj);

                details = "object: " + objName + ", variation: 0x" + Utilities.StringUtil.ByteToHexString(variation);
            }

            return details;
        }


        /// <summary>
        /// Fills the static table once. The Count check makes calls from later instances do
        /// nothing, since Dictionary.Add throws on a key already present.
        /// </summary>
        private void SetupAppLayerFuncCodes()
        {
            if (_appLayerFuncCodes.Count == 0)
            {
                _appLayerFuncCodes.Add(0x00,"Confirm");
                _appLayerFuncCodes.Add(0x01,"Read");
                _appLayerFuncCodes.Add(0x02,"Write");
                _appLayerFuncCodes.Add(0x03,"Select");
                _appLayerFuncCodes.Add(0x04,"Operate");
                _appLayerFuncCodes.Add(0x05,"Direct Operate");
                _appLayerFuncCodes.Add(0x06,"Direct Operate No Ack");
                _appLayerFuncCodes.Add(0x07,"Immediate Freeze");
                _appLayerFuncCodes.Add(0x08,"Immediate Freeze No Ack");
                _appLayerFuncCodes.Add(0x09,"Freeze and Clear");
                // MESSAGEHEADERLEN is 10, so this entry is function code 0x0a.
                _appLayerFuncCodes.Add(MESSAGEHEADERLEN,"Freeze and Clear No Ack");
                _appLayerFuncCodes.Add(0x0b,"Freeze with Time");
                _appLayerFuncCodes.Add(0x0c,"Freeze with Time No Ack");
                _appLayerFuncCodes.Add(0x0d,"Cold Restart");
                _appLayerFuncCodes.Add(0x0e,"Warm Restart");
                _appLayerFuncCodes.Add(0x0f,"Init Data to Defaults");
                _appLayerFuncCodes.Add(0x10,"Init Application");
                _appLayerFuncCodes.Add(0x11,"Start Application");
                // OBJECTLEN is 18, so this entry is function code 0x12.
                _appLayerFuncCodes.Add(OBJECTLEN,"Stop Application");
                _appLayerFuncCodes.Add(0x13,"Save Config");
                _appLayerFuncCodes.Add(0x14,"Enable Unsolicited Messages");
                _appLayerFuncCodes.Add(0x15,"Disable Unsolicited Messages");
                _appLayerFuncCodes.Add(0x16,"Assign Class");
                _appLayerFuncCodes.Add(0x17,"Delay Measurement");
                _appLayerFuncCodes.Add(0x18,"Record Current Time");
                _appLayerFuncCodes.Add(0x19,"Open File");
                _appLayerFuncCodes.Add(0x1a,"Close File");
                _appLayerFuncCodes.Add(0x1b,"Delete File");
                _appLayerFuncCodes.Add(0x1c,"Get File Info");
                _appLayerFuncCodes.Add(0x1d,"Authenticate");
                _appLayerFuncCodes.Add(0x1e,"Abort");
                _appLayerFuncCodes.Add(0x1f,"Activate Config");
                _appLayerFuncCodes.Add(0x20,"Auth Request");
                _appLayerFuncCodes.Add(0x21,"Auth Request No Ack");
                // RESPONSE is 0x81. The codes from 0x81 to 0x83 are the ones an outstation sends
                // back.
                _appLayerFuncCodes.Add(RESPONSE,"Response");
                _appLayerFuncCodes.Add(0x82,"Unsolicited");
                _appLayerFuncCodes.Add(0x83,"Auth Response");
            }
        }


        /// <summary>
        /// Uses the same once-only fill as SetupAppLayerFuncCodes. Keys are object group numbers
        /// with gaps where no name is given, and MESSAGEHEADERLEN again supplies group 10.
        /// </summary>
        private void SetupObjectNames()
        {
            if (_objectNames.Count == 0)
            {
                _objectNames.Add(0x00,"Device Attributes");
                _objectNames.Add(0x01,"Binary Inputs");
                _objectNames.Add(0x02,"Binary Change Events");
                _objectNames.Add(0x03,"Double Inputs");
                _objectNames.Add(0x04,"Double Change Events");
                _objectNames.Add(MESSAGEHEADERLEN,"Binary Output Statuses");
                _objectNames.Add(0x0b,"Binary Output Events");
                _objectNames.Add(0x0c,"Binary Output Controls");
                _objectNames.Add(0x0d,"Binary Output Command Events");
                _objectNames.Add(0x14,"Running Counters");
                _objectNames.Add(0x15,"Frozen Counters");
                _objectNames.Add(0x16,"Counter Events");
                _objectNames.Add(0x17,"Frozen Counter Events");
                _objectNames.Add(0x1e,"Analog Inputs");
                _objectNames.Add(0x1f,"Frozen Analog Inputs");
                _objectNames.Add(0x20,"Analog Change Events");
                _objectNames.Add(0x21,"Frozen Analog Events");
                _objectNames.Add(0x22,"Analog Input Dead Bands");
                _objectNames.Add(0x28,"Analog Output Statuses");
                _objectNames.Add(0x29,"Analog Output Controls");
                _objectNames.Add(0x2a,"Analog Output Events");
                _objectNames.Add(0x2b,"Analog Output Command Events");
                _objectNames.Add(0x32,"Time and Date");
                _objectNames.Add(0x33,"Time Date CTO");
                _objectNames.Add(0x34,"Time Delay");
                _objectNames.Add(0x3c,"Class Scans");
                _objectNames.Add(0x46,"File Identifier");
                _objectNames.Add(0x50,"IIN Bits");
                _objectNames.Add(0x55,"Data Set Prototypes");
                _objectNames.Add(0x56,"Data Set Descriptors");
                _objectNames.Add(0x57,"Data Set Present Values");
                _objectNames.Add(0x58,"Data Set Events");
                _objectNames.Add(0x5b,"Activate Config Status");
                _objectNames.Add(0x6e,"String Data");
                _objectNames.Add(0x6f,"String Events");
                _objectNames.Add(0x70,"Virtual Terminal Output");
                _objectNames.Add(0x71,"Virtual Terminal Events");
                _objectNames.Add(0x78,"Authentication");
            }
        }


        /// <summary>
        /// Static, so every DnpParser reads the same two tables. The first constructor fills them
        /// and later ones leave them as they are.
        /// </summary>
        static readonly Dictionary<int,string> _appLayerFuncCodes = new Dictionary<int, string>();
        static readonly Dictionary<int,string> _objectNames       = new Dictionary<int, string>();
    }
}
