namespace RtuAdmin.App.Framework.ModelLayer
{
    /// <summary>
    /// Values are persisted, so none may be renumbered, and the gaps at 17, 25 and 27 to 28 must
    /// remain unused.
    /// </summary>
    public enum RtuProtocolType
    {
        UNKNOWN = -1,

        KINGFISHER = 1,
        MODBUS_ASCII_SLAVE = 2,
        MODBUS_ASCII_MASTER = 3,
        MODBUS_RTU_SLAVE = 4,
        MODBUS_RTU_MASTER = 5,
        MODBUS_TCP_SLAVE = 6,
        MODBUS_TCP_MASTER = 7,
        DNP_SLAVE = 8,
        DNP_MASTER = 9,
        SNMP_TRAP_SLAVE = 10,
        SNMP_DAEMON_SLAVE = 11,
        SNMP_CLIENT_MASTER = 12,
        USER_DEFINED = 13,
        MODBUS_ASCII = 14,
        MODBUS_RTU = 15,
        MODBUS_TCP = 16,
        AB_DF1 = 18,
        HART = 19,
        SNMP_RMS = 20,
        IMAGE = 21,
        IEC60870_5_101 = 22,
        IEC60870_5_104 = 23,
        P6008 = 24,
        VRRP = 26,
        TerminalServer = 29,
        SMS = 30,
        HTTP = 31,
        /// <summary>
        /// The value 254 is set well apart from the others.
        /// </summary>
        NTP = 254
    }
}
