/*
 * Discovery controller that shows nothing and returns default connection parameters: a null IP
 * address, a null COM port and a Bps of 0.
 */
namespace RtuAdmin.App.Framework.Views
{
    public class NullSelectByDiscoveryController: ISelectByDiscoveryController
    {
        public RtuConnectionParams Run(System.Windows.Forms.IWin32Window parent)
        {
            return new RtuConnectionParams();
        }
    }
}
