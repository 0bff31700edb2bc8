/*
 * Carries one receive outcome: source address or port, payload, function code and initiating RTU,
 * with defaults (FC_NULL, NORX) meaning nothing was received.
 */
using System;
using System.Net;
using Zalnemex.Protocols.Kf.KFPackets;

namespace Zalnemex.Protocols.Kf.Kingfisher
{
    public class KFRxEventArgs : EventArgs
    {
        public IPAddress Address = null;
        public string Com = null;
        public byte[] Data = null;
        public KFFuncCodes FuncCode = KFFuncCodes.FC_NULL;
        public int InitiatingRtu = 0;
        public RxResult Result = RxResult.NORX;
    }
}
