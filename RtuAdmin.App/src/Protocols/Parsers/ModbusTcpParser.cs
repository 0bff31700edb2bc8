/*
 * Recognises and names Modbus TCP frames by their MBAP header: bytes 2 and 3 are the protocol
 * identifier, 4 and 5 the length, 6 the unit identifier and 7 the function code. ModbusRtuParser
 * derives from this class to share the function table, CRC helper and naming, overriding
 * FunctionCode for its own layout. No RTU addresses are decoded, so SourceRtu and TargetRtu always
 * return 0.
 */
using System.Collections.Generic;
using RtuAdmin.App.Utilities;


namespace RtuAdmin.App.Protocols.Parsers
{
    public class ModbusTcpParser : ProtocolParser
    {
        /// <summary>
        /// Used by ModbusRtuParser.IsThisProtocol to check the frame CRC.
        /// </summary>
        protected CRC_Modbus        _crc        = new CRC_Modbus();
        /// <summary>
        /// Belongs to each instance, unlike DnpParser's static tables, so every parser fills its
        /// own copy.
        /// </summary>
        protected Dictionary<int,string> _funcCodes  = new Dictionary<int,string>();

        public ModbusTcpParser()
        {
            _protocolName = "Modbus TCP";
            SetupFunctionCodes();
        }


        public virtual int FunctionCode
        {
            get
            {
                int funcCode = 0;

                if (_packet != null  &&  _packet.Length >= 8)
                {
                    funcCode = _packet[7];
                }

                return funcCode;
            }
        }


        public override string PacketName
        {
            get
            {
                return GetFunctionName();
            }
        }


        public override int SourceRtu
        {
            get 
            { 
                return 0;
            }
        }


        public override int TargetRtu
        {
            get
            {
                return 0;
            }
        }


        public int UnitIdentifier
        {
            get
            {
                int unitId = 0;

                if (_packet != null  &&  _packet.Length >= 8)
                {
                    unitId = _packet[6];
                }

                return unitId;
            }
        }


        public override string GetDescription()
        {
            string desc = "Unit Identifier: " + UnitIdentifier + "  " + PacketName;
            return desc;
        }


        /// <summary>
        /// The eight-byte check applies even when FunctionCode is overridden. Below eight bytes
        /// funcCode stays -1, and the result is only the hex suffix of (byte)-1, which is 255. A
        /// long enough packet with an unknown code likewise gives just the suffix.
        /// </summary>
        public string GetFunctionName()
        {
            string functionName = "";
            int funcCode = -1;

            if (_packet != null  &&  _packet.Length >= 8)
            {
                funcCode = FunctionCode;

                if (_funcCodes.ContainsKey(funcCode))
                {
                    functionName = _funcCodes[funcCode];
                }
            }

            functionName += " (0x" + Utilities.StringUtil.ByteToHexString((byte)funcCode) + ")";

            return functionName;
        }


        /// <summary>
        /// Bytes 2 and 3 must hold the zero protocol identifier and byte 4 a zero high length byte.
        /// The packet length must then equal byte 5 plus the six bytes before the unit identifier,
        /// so byte 5 = 6 requires a 12-byte frame. The sum is cast to byte, so values of byte 5
        /// above 249 wrap: 252 + 6 = 258 becomes 2.
        /// </summary>
        public override bool IsThisProtocol(bool incomplete)
        {
            bool isThisProtocol = false;

            if (_packet != null  &&  _packet.Length >= 8)
            {
                isThisProtocol = (_packet[2] == 0x00   &&   _packet[3] == 0x00   &&  _packet[4] == 0x00);

                if (isThisProtocol)
                {
                    byte calcPacketLen = (byte)(_packet[5] + 6);

                    isThisProtocol = _packet.Length == calcPacketLen;
                }
            }

            return isThisProtocol;
        }


        /// <summary>
        /// Fills only an empty table, so a second call on the same instance does not throw on
        /// duplicate keys.
        /// </summary>
        protected void SetupFunctionCodes()
        {
            if (_funcCodes.Count == 0)
            {
                _funcCodes.Add(0x01,"Read coils");
                _funcCodes.Add(0x02,"Read input discretes");
                _funcCodes.Add(0x03,"Read multiple registers");
                _funcCodes.Add(0x04,"Read input registers");
                _funcCodes.Add(0x05,"Write coil");
                _funcCodes.Add(0x06,"Write single register");
                _funcCodes.Add(0x07,"Read exception status");
                _funcCodes.Add(0x08,"Diagnostics");
                _funcCodes.Add(0x0b,"Fetch Comm Event Counter");
                _funcCodes.Add(0x0c,"Fetch Comm Event Log");
                _funcCodes.Add(0x0f,"Force multiple coils");
                _funcCodes.Add(0x10,"Write multiple registers");
                _funcCodes.Add(0x11,"Report Slave ID");
                _funcCodes.Add(0x14,"Read general reference");
                _funcCodes.Add(0x15,"Write general reference");
                _funcCodes.Add(0x16,"Mask write register");
                _funcCodes.Add(0x17,"Read/write registers");
                _funcCodes.Add(0x18,"Read FIFO queue");
            }
        }
    }
}
