namespace Zalnemex.Utilities
{
    /// <summary>
    /// How the program reaches an RTU. Stored in the project as its number (connect_type, where 3
    /// is the default connection: the RTU's primary Ethernet port). Names of one kind share a value:
    /// the KF4 types go over IP (the RTU's debug address, or an address typed in), the KF5 types over
    /// a serial line, with a modem when one is enabled.
    /// </summary>
    public enum ConnectionSetupType
    {
        None = 0,

        SerialKF5 = 1,
        SerialPort = SerialKF5,
        SerialCOM = SerialKF5,
        Serial = SerialKF5,
        Kingfisher = SerialKF5,

        SerialKF5Modem = 2,
        Modem = SerialKF5Modem,

        SerialKF4 = 3,
        Ethernet = SerialKF4,
        PrimaryPort = SerialKF4,
        DebugPort = SerialKF4,
        Direct = SerialKF4,
        dlCST_NETWORK = SerialKF4,

        SerialKF4Modem = 4,
        TcpIp = SerialKF4Modem,
        TCPIP = SerialKF4Modem,
        Tcp = SerialKF4Modem,
        Socket = SerialKF4Modem
    }
}
