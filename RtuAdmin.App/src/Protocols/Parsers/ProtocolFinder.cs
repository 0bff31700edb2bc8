/*
 * Picks a parser for a raw packet by trying a fixed, shared list of parser instances in order and
 * returning the index of the first one that accepts it. UnknownParser always accepts and comes
 * last, so any non-null packet gets an index and only null gives -1. Find and GetParser both load
 * the packet into the shared instances, so a parser obtained earlier sees the newer packet after a
 * later call.
 */
namespace RtuAdmin.App.Protocols.Parsers
{
    public class ProtocolFinder
    {
        // Returns the index of the first parser that recognises the packet, or -1.
        public static int Find(byte[] packet, bool incomplete)
        {
            if (packet != null)
            {
                int i = 0;
                foreach (ProtocolParser parser in _parsers)
                {
                    parser.Packet = packet;
                    bool confident = parser.IsThisProtocol(incomplete);
                    if (confident)
                    {
                        return i;
                    }
                    i++;
                }
            }

            return -1;
        }


        // returns the parser at the given index, loaded with the packet
        public static ProtocolParser GetParser(int index, byte[] packet)
        {
            ProtocolParser parser = null;

            // Indexes 0 to 4 are valid. A negative index gives null, and larger values throw
            // IndexOutOfRangeException.
            if (index >= 0)
            {
                parser = _parsers[index];
                parser.Packet = packet;
            }

            return parser;
        }


        /// <summary>
        /// Order decides precedence: once an earlier parser accepts a frame, later parsers are
        /// never tried, so a frame passing the Modbus TCP check never reaches ModbusRtuParser.
        /// </summary>
        protected static ProtocolParser[] _parsers = new ProtocolParser[]
                                                        {
                                                            new KingfisherParser(),
                                                            new DnpParser(),
                                                            new ModbusTcpParser(),
                                                            new ModbusRtuParser(),
                                                            new UnknownParser()
                                                        };
    }
}
