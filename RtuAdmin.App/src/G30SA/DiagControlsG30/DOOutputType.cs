/*
 * Output type choices; Normal is pinned to 1, so Frequency is 2, Pulse is 3, and 0 names no
 * member.
 */
using System.Windows.Forms;

namespace RtuAdmin.App.G30SA.DiagControlsG30
{
    public enum DOOutputType
    {
        Normal = 1,
        Frequency,
        Pulse
    }
}
