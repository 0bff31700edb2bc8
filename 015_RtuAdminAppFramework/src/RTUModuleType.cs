namespace RtuAdmin.App.Framework
{
    /// <summary>
    /// Values are fixed codes and not consecutive. Some are written in hex, for example MX2 at
    /// 0x125, which is 293.
    /// </summary>
    public enum RTUModuleType
    {
        AI4 = 1,
        AO2 = 2,
        DI1 = 5,
        DI5 = 6,
        DO1 = 7,
        DO5 = 8,
        DI10 = 9,
        IO2 = 11,
        IO3 = 12,
        IO4 = 14,
        AO3 = 15,
        AI10 = 19,
        PS2x = 31,
        MC30 = 48,
        IO5 = 50,
        MC11 = 59,
        CP30 = 60,
        MC31 = 88,
        /// <summary>
        /// These hex values lie above most of the decimal codes and must not be renumbered.
        /// </summary>
        MX2 = 0x125,
        MX3 = 0x126,
        MX4 = 0x127,
        ACR = 0x65,
        DCR = 0x66,
        DCU = 0x67,
        G30Proc = 0x84,
        G30SA = 0x85,
        G30SW = 0x86,
        G30DW = 0x87
    }
}
