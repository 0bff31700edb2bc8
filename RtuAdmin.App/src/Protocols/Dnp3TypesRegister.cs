namespace RtuAdmin.Framework.Protocols
{
    /// <summary>
    /// The DNP3 point types a symbol can carry (the two letters after "DNP" in its name). The
    /// description, lower-cased with underscores, is the key of the type in the RTU configuration
    /// text, for example "binary_input[0]".
    /// </summary>
    public class Dnp3TypesRegister
    {
        public ProtocolTypeVarInfo[] GetTypeInfos()
        {
            return new[]
                       {
                           new ProtocolTypeVarInfo("BI", "Binary input", 0, 65535, "IOPOINT_B"),
                           new ProtocolTypeVarInfo("BO", "Binary output", 0, 65535, "IOPOINT_B"),
                           new ProtocolTypeVarInfo("BC", "Binary counter", 0, 65535, "IOPOINT_D"),
                           new ProtocolTypeVarInfo("AI", "Analog input", 0, 65535, "IOPOINT_D"),
                           new ProtocolTypeVarInfo("AO", "Analog output", 0, 65535, "IOPOINT_D"),
                           new ProtocolTypeVarInfo("FC", "Frozen counter", 0, 65535, "IOPOINT_D")
                       };
        }
    }
}
