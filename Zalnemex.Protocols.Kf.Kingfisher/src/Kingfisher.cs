using System;
using Zalnemex.Protocols.Kf.KFPackets;
using Zalnemex.Protocols.Kf.Kingfisher.Packets;
using Zalnemex.Utilities;
using Zalnemex.Utilities.Logging;

namespace Zalnemex.Protocols.Kf.Kingfisher {
    /// <summary>
    /// Static helpers for framing: the CRC covers the bytes after the first one and before the
    /// trailing two CRC bytes.
    /// </summary>
    public class KfUtil {
        #region Public Methods

        /// <summary>
        /// The message must already have two spare bytes at the end; they are overwritten with the
        /// CRC, high byte first.
        /// </summary>
        public static void AppendCRC(byte[] msg) {
            // The CRC is calculated by taking all the bytes in the request
            // (excluding checksum bytes and start/end byte), seeding the 
            // register variable with 0 and testing the most significant 
            // bit of the register. If this bit is set, the register will be 
            // set to the result of register XORed with the CRC polynomial, 
            // otherwise the register is just shifted left once. 
            // This is repeated until all the bytes in the packet have been
            // included in the CRC calculation.

            int i = CalculateCRC(msg);
            // Big-endian order, so a CRC of 0x1234 becomes bytes 0x12 then 0x34.
            msg[msg.Length - 2] = (byte)(i / 256);
            msg[msg.Length - 1] = (byte)(i % 256);
        }

        /// <summary>
        /// Byte 0 and the last two bytes are left out, so an array of three bytes or fewer yields
        /// 0.
        /// </summary>
        public static int CalculateCRC(byte[] msg) {
            int j;
            int k;
            int tmp;

            // Calculate CRC
            int reg = 0;

            for (j = 1; j < msg.Length - 2; j++) {
                tmp = msg[j] & 0xff;
                for (k = 0; k < 8; k++) {
                    // This tests the top bit before the shift, so the polynomial is applied after
                    // the next message bit has been shifted into the low end.
                    if (Convert.ToBoolean(reg & 0x8000)) {
                        reg <<= 1;
                        // Shifting tmp left moves the next message bit into bit 8, and that bit is
                        // added into the register's low bit.
                        reg += Convert.ToInt32(((tmp = tmp << 1) & 0x100) != 0);
                        reg ^= 0x1021;
                    }
                    else {
                        reg <<= 1;
                        reg += Convert.ToInt32(((tmp = tmp << 1) & 0x100) != 0);
                    }
                }
            }
            // The register is an int and grows past 16 bits, so only the low 16 bits count as the
            // CRC.
            return reg & 0xffff;
        }

        /// <summary>
        /// This reads the stored CRC in the same big-endian order that AppendCRC writes it.
        /// </summary>
        public static bool CheckCRC(byte[] msg) {
            // The CRC is calculated by taking all the bytes in the request
            // (excluding checksum bytes and start/end byte), seeding the 
            // register variable with 0 and testing the most significant 
            // bit of the register. If this bit is set, the register will be 
            // set to the result of register XORed with the CRC polynomial, 
            // otherwise the register is just shifted left once. 
            // This is repeated until all the bytes in the packet have been
            // included in the CRC calculation.

            int i = CalculateCRC(msg);
            int j = msg[msg.Length - 2] * 256 + msg[msg.Length - 1];
            return (i & 0x0ffff) == (j & 0xffff);
        }

        /// <summary>
        /// Makes the packet header.
        /// Does not prepare the CRC bytes or SD.
        /// </summary>
        /// <param name="sysID">Comms system number (typically 0).</param>
        /// <param name="targRTU">RTU being sent the message.</param>
        /// <param name="initRTU">RTU that message is to be attributed (typically 01).</param>
        /// <param name="viaRTU">Indicates where to send reply if targRTU is off-line (typically 0).</param>
        /// <param name="msgNumber">Number of the outgoing message (from 0 to 15).  It is returned in a KFResponseEventArg with its acknowledge.</param>
        /// <param name="funcCode">Function code, which determines what to do with this message.</param>
        /// <returns>A byte array, sized appropriately, but without the SD and CRC bytes.</returns>
        public static byte[] ComposeKfMessage(byte[] msgData, int sysID, int targRTU, int initRTU, int viaRTU,
                                              int msgNumber, KFFuncCodes funcCode) {
            byte[] msg;
            // KF2 function codes (below KF2, high bit clear) use a header three bytes longer, which
            // holds the second byte of each RTU number; KfComm reads replies by the same rule.
            bool extended = funcCode < KFFuncCodes.KF2;
            if (msgData != null) {
                if (extended) {
                    // 10 header bytes plus 2 CRC bytes. The short form has 7 header bytes plus 2
                    // CRC bytes.
                    msg = new byte[msgData.Length + 12];
                }
                else {
                    msg = new byte[msgData.Length + 9];
                }
            }
            else {
                if (extended) {
                    msg = new byte[12];
                }
                else {
                    msg = new byte[9];
                }
            }

            // convert targRTU and initRTU to byte arrays...
            // note: BitConverter.GetBytes(int) returns an array 4 bytes long.
            // Apparently BitConverter always returns 4-byte arrays even if input is smaller...
            byte[] intBytes1 = BitConverter.GetBytes(targRTU);
            // Only the low byte, and for the extended form the second byte, of each RTU number is
            // used. Higher bytes are dropped.
            byte[] intBytes2 = BitConverter.GetBytes(initRTU);
            byte[] intBytes3 = BitConverter.GetBytes(viaRTU);

            msg[0] = (byte)sysID; // Kingfisher sys ID CS0x40 (for 2Ethernet)
            msg[1] = intBytes1[0]; // RTU#
            // The count covers the bytes after this one, including the two CRC bytes. With no data
            // it is 8 for the short form and 11 for the extended form.
            msg[2] = (byte)(msg.Length - 1); // Byte count - number of bytes following this byte - excluding 2-byte CRC...
            msg[3] = intBytes2[0]; // Attributable RTU
            msg[4] = intBytes3[0]; // Via RTU (must be zero for TCP)
            // The cast keeps only the low 8 bits of msgNumber.
            msg[5] = (byte)msgNumber; // Seq. Number (1-15)
            msg[6] = (byte)funcCode; // Function Code (P29 Vol 1)  - Length
            if (extended) {
                msg[7] = intBytes1[1];
                msg[8] = intBytes2[1];
                msg[9] = intBytes3[1];
            }
            if (msgData != null) {
                if (extended) {
                    // Data starts just after the header, at offset 10 for the extended form and 7
                    // for the short form.
                    Array.Copy(msgData, 0, msg, 10, msgData.Length);
                }
                else {
                    Array.Copy(msgData, 0, msg, 7, msgData.Length);
                }
            }
            return msg;
        }

        #endregion
    }
}

namespace Zalnemex.Protocols.Kf.Kingfisher.Packets {
    /// <summary>
    /// Binds the event-log request function code to the reply code it expects.
    /// </summary>
    public class KF2EventLogGetSend : KFGetSend<KF2SendEventLogArgs> {
        public KF2EventLogGetSend(KfProtocol kf)
            : base(kf, KFFuncCodes.KFGetEventLog, KFFuncCodes.KFEventLo_Resp) {
        }
    }
}

namespace Zalnemex.Protocols.Kf.Kingfisher {
    public class SentMsgInfo {
        public KFFuncCodes FuncCode;
    }
}
