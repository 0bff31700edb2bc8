/*
 * Decodes Kingfisher frames. Byte 6 is the function code, and bytes 1, 3 and 4 are the low bytes
 * of the target, source and via RTU addresses. A function code below 128 marks the extended form,
 * where bytes 7, 8 and 9 add high address bytes. Naming is handed to KfFuncNames. Recognition uses
 * KfUtil's CRC check, or only a 0xAE start byte when the frame is marked incomplete.
 */
using System;
using Zalnemex.Protocols.Kf.KFPackets;

namespace RtuAdmin.App.Protocols.Parsers
{
    public class KingfisherParser : ProtocolParser
    {
        protected KfFuncNames _names = new KfFuncNames();


        public KingfisherParser()
        {
            _protocolName = ToolboxApplication.Brand.BaseProtocol;
        }


        /// <summary>
        /// Returns (KFFuncCodes)255 when the packet is under seven bytes or byte 6 is not a defined
        /// KFFuncCodes value, so callers see the same fallback in both cases.
        /// </summary>
        public KFFuncCodes FuncCode
        {
            get
            {
                KFFuncCodes kfCode = (KFFuncCodes)255;
                int code = (int)kfCode;

                if (_packet != null  &&  _packet.Length > 6)
                {
                    code = _packet[6];
                    if (Enum.IsDefined(typeof(KFFuncCodes), code))
                    {
                        kfCode = (KFFuncCodes)code;
                    }
                }

                return kfCode;
            }
        }


        /// <summary>
        /// Function codes below 128 mark the extended form that carries high address bytes in
        /// bytes 7 to 9, as KfUtil frames it and KfComm reads it.
        /// </summary>
        public  bool IsKf3
        {
            get
            {
                bool isKf3 = false;
                int code = 255;

                if (_packet != null  &&  _packet.Length > 6)
                {
                    code = _packet[6];
                    isKf3 = code < 128;
                }

                return isKf3;
            }
        }


        public override string PacketName
        {
            get
            {
                return _names.Get(_packet);
            }
        }


        /// <summary>
        /// The low byte comes from index 3, and the high byte from index 8 only in the extended
        /// form. With byte 3 = 5 and byte 8 = 1, a function code below 128 gives 5 + 256 = 261,
        /// while a code of 0x80 or above gives 5.
        /// </summary>
        public override int SourceRtu
        {
            get
            {
                int sourceRtu = 0;

                if (_packet != null  &&  _packet.Length >= 9)
                {
                    int temp = _packet[3];
                    int rtuHi = 0;
                    if (IsKf3)
                    {
                        rtuHi = _packet[8];
                    }
                    sourceRtu = temp + (rtuHi * 256);
                }
                return sourceRtu;
            }
        }


        /// <summary>
        /// Same scheme as SourceRtu, with byte 1 as the low byte and byte 7 as the high byte.
        /// </summary>
        public override int TargetRtu
        {
            get
            {
                int targetRtu = 0;

                if (_packet != null  &&  _packet.Length >= 9)
                {
                    int temp = _packet[1];
                    int rtuHi = 0;
                    if (IsKf3)
                    {
                        rtuHi = _packet[7];
                    }
                    targetRtu = temp + (rtuHi * 256);
                }
                return targetRtu;
            }
        }


        /// <summary>
        /// Same scheme as SourceRtu, with byte 4 as the low byte and byte 9 as the high byte.
        /// </summary>
        public int ViaRtu
        {
            get
            {
                int viaRtu = 0;

                if (_packet != null  &&  _packet.Length >= 9)
                {
                    int temp = _packet[4];
                    int rtuHi = 0;
                    if (IsKf3)
                    {
                        rtuHi = _packet[9];
                    }
                    viaRtu = temp + (rtuHi * 256);
                }
                return viaRtu;
            }
        }


        /// <summary>
        /// Prefixes the via RTU only when it is non-zero and differs from the source. A via of 0,
        /// or one equal to the source, gives the bare packet name.
        /// </summary>
        public override string GetDescription()
        {
            string desc = PacketName;

            int sourceRtu = SourceRtu;
            int viaRtu = ViaRtu;
            if (viaRtu != 0  &&  viaRtu != sourceRtu)
            {
                desc = "Via" + viaRtu + ", " + desc;
            }

            return desc;
        }


        // returns the message in the packet starting at 12
        public override byte[] GetMessageBytes(ref int offset)
        {
            // offset is set to 12 before any read, so it stays 12 even when null is returned. The
            // length works out to byte 2 minus 10: byte 2 = 20 gives msgLen 21 and len 10, copying
            // bytes 12 to 21. Byte 2 = 10 gives an empty array. Below 10 the allocation throws,
            // and any read past the packet end also throws; both are caught and return null.
            try
            {
                offset = 12;      // get to msg payload
                int msgLen = _packet[2] + 1;
                int len = msgLen + 1 - offset;

                byte[] msgBytes = new byte[len];

                for (int i=0; i<len; i++)
                {
                    msgBytes[i] = _packet[i + offset];
                }

                return msgBytes;
            }
            catch
            {
                return null;
            }
        }


        /// <summary>
        /// Fewer than nine bytes never matches. With incomplete set only the 0xAE start byte is
        /// tested. Otherwise the whole packet must pass KfUtil.CheckCRC.
        /// </summary>
        public override bool IsThisProtocol(bool incomplete)
        {
            bool isThisProtocol = false;

            if (_packet != null  &&  _packet.Length >= 9)
            {
                isThisProtocol = incomplete
                                   ? _packet[0] == 0xAE       // if packet is not complete, the CRC will not match
                                   : global::Zalnemex.Protocols.Kf.Kingfisher.KfUtil.CheckCRC(_packet);
            }

            return isThisProtocol;
        }
    }
}
