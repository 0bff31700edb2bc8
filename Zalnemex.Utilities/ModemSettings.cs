using System.IO.Ports;

namespace Zalnemex.Utilities
{
    /// <summary>
    /// Dial-up modem settings of a connection.
    /// </summary>
    public class ModemSettings
    {
        public bool Enabled { get; set; }
        public string PhoneNumber { get; set; }
        public string InitString { get; set; }
        public string Port { get; set; }
        public int Speed { get; set; }
        public Parity ParityValue { get; set; }
        public int DataBits { get; set; }
        public StopBits StopBitsValue { get; set; }
        public Handshake FlowControl { get; set; }
        public int ConnectAttempts { get; set; }
        public int WaitSeconds { get; set; }
    }
}
