/*
 * Defines device types as integer values, with many names aliasing Cp30 or G30SA so that they
 * behave as those two types.
 */
using NWorkflow = IxvoRio.NWorkflow;

namespace RtuAdmin.App.Framework
{
    /// <summary>
    /// Unknown is -1 so that Cp30 stays at 0.
    /// </summary>
    public enum RtuTypes
    {
        Unknown = -1,
        Cp30 = 0,
        G30SA = 1,
        None = Unknown,
        RtuTypeNone = Unknown,
        CP30 = Cp30,
        RTU = Cp30,
        ISAGRAF = Cp30,
        OnSite = Cp30,
        MicroRTU = Cp30,
        Micro = Cp30,
        Kingfisher = Cp30,
        KingfisherRTU = Cp30,
        SCADAPack = Cp30,
        G30 = G30SA,
        G30_SA = G30SA,
        CARD = G30SA,
        Fox = G30SA,
        Field = G30SA,
        LiteRTU = G30SA,
        KingfisherLite = G30SA,
        NovusRTU = G30SA,
        SCADASense = G30SA,
        /// <summary>
        /// Standard is 2 and RSP is 4; 3 has no name, since DNP3 maps to Cp30 at 0.
        /// </summary>
        Standard = 2,
        DNP3 = Cp30,
        RSP = 4,
        noetic = 5
    }
}
