/*
 * Holds function block names reported for the RTU; the array starts empty rather than null.
 */
namespace RtuAdmin.App.Framework.ProtocolDrivers.Framework.Capabilities
{
    public class IsaGrafCapabilities
    {
        public IsaGrafCapabilities()
        {
            FunctionBlocks = new string[] { };
        }

        public string[] FunctionBlocks { get; set; }
    }
}
