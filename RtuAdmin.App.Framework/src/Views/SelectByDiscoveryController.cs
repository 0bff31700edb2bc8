/*
 * Contract for picking an RTU connection through discovery. The result comes back as a struct
 * whose default value has null IpAddress and ComPort and a Bps of 0.
 */
using System.Windows.Forms;
using RtuAdmin.App.Utilities;

namespace RtuAdmin.App.Framework.Views
{
    public interface ISelectByDiscoveryController
    {
        RtuConnectionParams Run(IWin32Window parent);
    }

    public struct RtuConnectionParams
    {
        public string IpAddress { get; set; }
        public string ComPort { get; set; }
        public int Bps { get; set; }

    }
}
