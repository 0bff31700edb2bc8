namespace RtuAdmin.App.Framework.ModelLayer
{
    /// <summary>
    /// The numeric values are stored and written into configuration, so existing numbers must not
    /// change.
    /// </summary>
    public enum RTUPortType
    {
        NOT_SPECIFIED = 0,

        ONBOARD_ETHERNET = 1,
        ONBOARD_SERIAL = 2,
        OPTION_A = 3,
        OPTION_D = 4,
        OPTION_F = 5,
        OPTION_I = 6,
        OPTION_L = 7,
        OPTION_R2 = 8, //9600 Baud battery or solar power
        OPTION_S = 9, //3Mv MOV surge protection not for newer model

        OPTION_E = 10,
        OPTION_H = 11,
        OPTION_R3 = 12, //9600 Baud battery charger 
        OPTION_R4 = 13, //19200 Baud battery/solar
        OPTION_T2 = 14, //Thin wall adder
        OPTION_T = 15, //Thick wall adder
        OPTION_T3 = 16, //Thin wall adder 1200Baud
        OPTION_A3 = 17, //Analog 0-5VDC or 4 - 20mA out, 0 - 20VDC or 4 - 20mA in
        OPTION_I2 = 18, //19200 baud serial port
        /// <summary>
        /// Values of 100 and up are used for ports that are not option cards.
        /// </summary>
        ONBOARD_USB = 100,
        OPT_SER = 101, //Optional RS-232 port on a processor model that also has onboard serial
        /// <summary>
        /// 69 and 70 fall outside the option sequence. A new value must not reuse them.
        /// </summary>
        OPT_LINE = 69, //Option Card E with direct line (192)
        OPT_HART = 70, //Option Card H with hart modem
        ETHERNET = ONBOARD_ETHERNET,
        Ethernet = ONBOARD_ETHERNET,
        Serial = ONBOARD_SERIAL,
        Empty = NOT_SPECIFIED,
        I2_Port_Type = OPTION_I2,
        SRFPORT = 19,
        RTUExpansion = 20,
        MPBCHANNEL = 21,
        IOPORT = 22,
        IECUSER1 = 23,
        IECUSER2 = 24,
        IECUSER3 = 25,
        IECUSER4 = 26,
        ARMSRF = 27,
        ARMLINK = 28,
        USmallRadio = 29,
        ASmallRadio = 30,
        IntermediateRadio = 31,
        Radio900 = 32,
        UHF = 33,
        RADIO = 34,
        SECONDARY = 35,
        RemoteIO = 36,
        MASS_STORAGE = 37,
        MODBUSTCPPORT = 38,
        MODBUSTCPMASTERPORT = 39,
        TCPMaster = 40,
        IEC101SLAVEPORT = 41,
        IEC104SLAVEPORT = 42,
        IEC104MASTERPORT = 43,
        DNP3SLAVEPORT = 44,
        DNP3MASTERPORT = 45,
        DNP3PORTCFG = 46,
        Kingfisher_Kingfisher = 47,
        Kingfisher_Landline = 48,
        Kingfisher_Cellular = 49,
        I2C_Port_0_Type = 50,
        I2C_Port_2_Type = 51,
        EthernetPrimaryRS485 = 52
    }
}
