/*
 * Catch-all parser that accepts every packet, so it must stay last in ProtocolFinder's list. It
 * reports zero addresses, an empty packet name, and ProtocolName as its description.
 */
namespace RtuAdmin.App.Protocols.Parsers
{
    public class UnknownParser : ProtocolParser
    {
        public UnknownParser()
        {
            _protocolName = "Unknown";
        }


        public override string PacketName
        {
            get
            {
                return "";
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


        public override string GetDescription()
        {
            return ProtocolName;
        }


        public override bool IsThisProtocol(bool incomplete)
        {
            return true;
        }
    }
}
