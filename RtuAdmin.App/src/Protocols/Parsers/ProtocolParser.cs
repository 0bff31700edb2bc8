using Zalnemex.Protocols.Kf.KFPackets;

namespace RtuAdmin.App.Protocols.Parsers
{
    /// <summary>
    /// Base of the capture parsers: holds the packet being examined and names the protocol, the
    /// packet and the stations it passes between.
    /// </summary>
    public abstract class ProtocolParser
    {
        protected byte[] _packet;

        protected string _protocolName = "";

        public byte[] Packet
        {
            get { return _packet; }
            set { _packet = value; }
        }

        public string ProtocolName
        {
            get { return _protocolName; }
        }

        public abstract string PacketName { get; }

        public abstract int SourceRtu { get; }

        public abstract int TargetRtu { get; }

        public virtual string Remarks
        {
            get { return ""; }
        }

        public virtual string GetDescription()
        {
            return PacketName;
        }

        /// <summary>
        /// Returns the next message carried inside the packet and the offset it starts at, or null
        /// when the packet carries no further message.
        /// </summary>
        public virtual byte[] GetMessageBytes(ref int offset)
        {
            return null;
        }

        /// <summary>
        /// "Tx" for a packet the capturing RTU sent, "Rx" for one addressed to it; otherwise the
        /// capture mode decides.
        /// </summary>
        public virtual string GetDirection(KfCommsAnalyserDataArgs.DataMode mode, int rtuNumber)
        {
            if (SourceRtu == rtuNumber)
            {
                return "Tx";
            }

            if (TargetRtu == rtuNumber)
            {
                return "Rx";
            }

            switch (mode)
            {
                case KfCommsAnalyserDataArgs.DataMode.TX:
                case KfCommsAnalyserDataArgs.DataMode.TX_ERROR:
                    return "Tx";
                case KfCommsAnalyserDataArgs.DataMode.RX:
                case KfCommsAnalyserDataArgs.DataMode.RX_ERROR:
                    return "Rx";
            }

            return "";
        }

        public abstract bool IsThisProtocol(bool incomplete);
    }
}
