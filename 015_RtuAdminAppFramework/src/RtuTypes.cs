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
    }
}
