/*
 * Two communication choices: Binary is 0 and therefore the default, and ASCII is 1.
 */
using System.Windows.Forms;

namespace RtuAdmin.App.Protocols
{
    public enum P6008CommunicationType
    {
        Binary,
        ASCII
    }
}
