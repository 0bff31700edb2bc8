/*
 * Runs a discovery selection under a parent window and returns RtuConnectionParams.
 */
using System.Windows.Forms;

namespace RtuAdmin.App.Framework.Views
{
    public interface ISelectByDiscoveryController
    {
        RtuConnectionParams Run(IWin32Window parent);
    }
}
