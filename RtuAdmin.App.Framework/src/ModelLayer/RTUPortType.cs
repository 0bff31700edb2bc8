/*
 * Port and protocol type codes with explicit, non-contiguous numbers. Gaps such as 1 and 19 to 25
 * have no name, so casting one of those numbers gives a value that ToString prints as a plain
 * number.
 */
namespace RtuAdmin.App.Framework.ModelLayer
{
    public enum RTUPortType
    {
        /// <summary>
        /// If these numbers are compared with stored or device values, each must stay as written.
        /// Renumbering a member would change what the name matches.
        /// </summary>
        N_A = -1,
        USER = 0,
        DNP = 2,
        Modbus_RTU = 3,
        Modbus_CAB = 4,
        IEC870_5_1 = 5,
        IEC870_5_2 = 6,
        DNP_3_0 = 7,
        IEC61850_LATIS_IED = 8,
        Modbus_CAB_MST = 9,
        Modbus_CAB_S = 10,
        IEC101M = 11,
        IEC104M = 12,
        Modbus_RTU_MST = 13,
        IEC101S = 14,
        IEC104S = 15,
        Modbus_RTU_S = 16,
        Modbus_RTU_mKfish = 17,
        UserProtocol_GR500Prj = 18,
        DNP3_MASTER = 26,
        DNP3_MASTER_StndAlone = 32,
        CMIF_Server = 33,
        IEC61850_LATIS = 34,
        IEC61850_IedClient = 35,
        IEC61850_IedServer = 36,
        GPRSCCARDS = 40,
        LOCAL_MODBUS = 42,
        FREE_MODEM = 45,
        HART = 46,
        MODBUS_SLAVE = 49,
        KF_MODBUS_SLAVE = 50,
        SYNCH170 = 53,
        HART_5 = 55,
        HART_7 = 57,
        KF_DNP3_IO = 58,
        UPLOAD = 59,
        CMIF_EventLogger_Serial = 62,
        CMIF_SCADA_Serial = 64,
        CMIF_EventLogger_ETH = 65,
        CMIF_SCADA_ETH = 66,
        LAMP_CAB = 73,
        I104MI = 76,
        VT100TERM = 77,
        VT100TERM2 = 79,
        REDUNDGR500 = 80,
        GR500COMMS = 84,
        Transmit = 255
    }
}
