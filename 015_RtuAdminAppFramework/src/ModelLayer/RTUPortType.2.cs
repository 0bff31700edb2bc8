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
        OPT_HART = 70 //Option Card H with hart modem
    }
}
