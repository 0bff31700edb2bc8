/*
 * Recognises Modbus RTU frames by their trailing CRC and a known function code. It reuses the
 * function table, CRC helper and naming from ModbusTcpParser, with the slave address moved to byte
 * 0 and the function code to byte 1.
 */
using RtuAdmin.App.Utilities;


namespace RtuAdmin.App.Protocols.Parsers
{
    public class ModbusRtuParser : ModbusTcpParser
    {
        public ModbusRtuParser() : base()
        {
            _protocolName = "Modbus RTU";
        }


        /// <summary>
        /// Overrides the TCP position so that the inherited GetFunctionName, and through it
        /// PacketName, reads byte 1.
        /// </summary>
        public override int FunctionCode
        {
            get
            {
                int funcCode = 0;

                if (_packet != null  &&  _packet.Length >= 2)
                {
                    funcCode = _packet[1];
                }

                return funcCode;
            }
        }


        public int SlaveAddress
        {
            get
            {
                int slaveId = 0;

                if (_packet != null  &&  _packet.Length >= 1)
                {
                    slaveId = _packet[0];
                }

                return slaveId;
            }
        }


        public override string GetDescription()
        {
            string desc = "Slave Address: " + SlaveAddress + "  " + PacketName;
            return desc;
        }

   
        /// <summary>
        /// Four bytes is the smallest frame: address, function and two CRC bytes. The CRC covers
        /// all but the last two bytes and is compared with the next-to-last byte as high and the
        /// last as low. A matching CRC still fails if the function code is not in the table, which
        /// holds no code above 0x18.
        /// </summary>
        public override bool IsThisProtocol(bool incomplete)
        {
            bool isThisProtocol = false;

            if (_packet != null  &&  _packet.Length >= 4)
            {
                int len = _packet.Length;
                int calcCrc = _crc.crc16(_packet, len - 2);
                int packetCrc = _packet[len - 1] + (_packet[len - 2] * 256);
                isThisProtocol = calcCrc == packetCrc;

                if (isThisProtocol)
                {
                    int funcCode = FunctionCode;
                    isThisProtocol = _funcCodes.ContainsKey(funcCode);
                }
            }

            return isThisProtocol;
        }
    }
}
