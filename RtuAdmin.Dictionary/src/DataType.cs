using System;
namespace RtuAdmin.Dictionary
{
    /// <summary>
    /// Data type codes used across the configuration tool. The numeric values are explicit and may
    /// be stored or exchanged elsewhere, so existing values must not be renumbered.
    /// </summary>
    public enum DataType : int
    {
            /// <summary>
            /// Cannot determine data type.
            /// </summary>
        Unknown = 0,
            /// <summary>
            /// Boolean.
            /// </summary>
        Bool = 1,
            /// <summary>
            /// Short Integer, b = 8.
            /// </summary>
        SInt = 2,
        DInt = 3,
        Real = 4,
        Time = 5,
        String = 6,
            /// <summary>
            /// data type for quality objects
            /// </summary>
        Quality = 7,
            /// <summary>
            /// data type for time specification objects
            /// </summary>
        TimeSpec = 8,
        Error = 9,
        FldIOBool = 10,
        FldIODint = 11,
        FldIOReal = 12,
        AlarmEvent = 13,
        ConditionParameterReal = 14,
        ConditionParameterDInt = 15,
        ConditionParameterBool = 16,
        EventParameterReal = 17,
        EventParameterDInt = 18,
        EventParameterBool = 19,
        AlarmSetting = 20,
        GainPID = 21,
        ATParam = 22,
        /// <summary>
        /// The codes jump from 23 to 42 here. Values 24 to 41 are not defined, so a cast from an
        /// int in that range gives an unnamed enum value.
        /// </summary>
        ReservedAeContext = 23,
            /// <summary>
            /// Long Real
            /// </summary>
        LReal = 42,
            /// <summary>
            /// Integer, b = 16.
            /// </summary>
        Int = 43,
            /// <summary>
            /// Long Integer, = 64.
            /// </summary>
        LInt = 44,
            /// <summary>
            /// Unsigned Short Integer.
            /// </summary>
        USInt = 45,
            /// <summary>
            /// Unsigned Integer.
            /// </summary>
        UInt = 46,
            /// <summary>
            /// Unsigned Double Integer.
            /// </summary>
        UDInt = 47,
            /// <summary>
            /// Unsigned Long Integer, b = 64.
            /// </summary>
        ULint = 48,
            /// <summary>
            /// Date
            /// </summary>
        Date = 49,
            /// <summary>
            /// Bit String, b = 8.
            /// </summary>
        Byte = 50,
            /// <summary>
            /// Bit String, b = 16.
            /// </summary>
        Word = 51,
            /// <summary>
            /// Bit String, b = 32.
            /// </summary>
        DWord = 52,
            /// <summary>
            /// Bit String, b = 64.
            /// </summary>
        LWord = 53,
            /// <summary>
            /// Structure with a time value and quality/alarm status.
            /// </summary>
        TimeStruct = 54,
            /// <summary>
            /// IEC.1131.3.0 DataType RefDef.
            /// </summary>
        IOPointB = 55,
            /// <summary>
            /// We use it for RefType definition. 
            /// </summary>
        IOPointD = 56,
            /// <summary>
            /// We use it for RefType definition. 
            /// </summary>
        IOPointR = 57,
            /// <summary>
            /// Array of integers. We use it for sw_revisions lists.
            /// </summary>
        IntArray = 58,
            /// <summary>
            /// Our special RefDef type. We use it for filter variables in 
            /// GBaseIds index.
            /// </summary>
        EventFilter = 59,
            /// <summary>
            /// For NtTextSelection variables.
            /// </summary>
        DataType = 60,
            /// <summary>
            /// Names the migrators give the I/O point types: digital points, and analog points
            /// held as integers or as reals.
            /// </summary>
        DI = IOPointB,
        UInt32 = IOPointB,
        SINT = IOPointD,
        Struct = IOPointD,
        UINT = IOPointR,
            /// <summary>
            /// No data type stored yet.
            /// </summary>
        Uninitialized = Unknown,
    }
}
