/*
 * Sends a program control request carrying an enable flag byte and a 16-bit PIN.
 */
using System;

using Zalnemex.Protocols.Kf.KFPackets;
using Zalnemex.Protocols.Kf.Kingfisher;
using Zalnemex.Utilities;
using Zalnemex.Utilities.Logging;

namespace Zalnemex.Protocols.Kf.Kingfisher.Packets
{
    public class ProgramControlGetSend : KFGetSend<KFSimpleAckEventArgs>
    {
        // Constructors
        public ProgramControlGetSend(KfProtocol kf)
            : base(kf, KFFuncCodes.ProgramControl, default(KFFuncCodes)) {}

        public bool Get(bool enable, string pinStr)
        {
            //Convert enable (1 byte), pin (2 bytes) to bytes.   
            var bytes = new byte[3];
            short pin = 0;
            // An unparsable or out-of-range PIN, such as one above 32767, leaves pin at 0.
            short.TryParse(pinStr, out pin);
						
            bytes[0] = (byte) (enable ? 1 : 0);
            // High byte first: PIN 1234 (0x04D2) becomes 0x04, 0xD2.
            bytes[1] = (byte) (pin >> 8);
            bytes[2] = (byte) (pin & 0xFF);

            return Get(bytes);
        }
    }
}
