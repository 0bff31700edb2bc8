/*
 * Groups the system, protocol, option card and function block sections of an RtuConfiguration. The
 * constructor fills every section, so a section absent from the yaml stays a default object rather
 * than null.
 */
namespace RtuAdmin.App.Framework.ProtocolDrivers.Framework.Capabilities
{
    public class RtuCapabilities
    {
        public RtuCapabilities()
            {
            System = new SystemCapabilities();
            CommunicationProtocols = new CommunicationProtocols();
            OptionCards = new OptionCards();
            Isagraf = new IsaGrafCapabilities();
        }

        public SystemCapabilities System { get; set; }
        public CommunicationProtocols CommunicationProtocols { get; set; }
        public OptionCards OptionCards { get; set; }
        public IsaGrafCapabilities Isagraf { get; set; }
    }
}
