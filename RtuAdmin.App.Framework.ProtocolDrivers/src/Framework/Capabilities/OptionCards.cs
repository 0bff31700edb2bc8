/*
 * Holds available option card numbers, starting as an empty array.
 */
namespace RtuAdmin.App.Framework.ProtocolDrivers.Framework.Capabilities
{
    public class OptionCards
    {
        public OptionCards()
        {
            Available = new int[] { };
        }

        public int[] Available { get; set; }
    }
}
