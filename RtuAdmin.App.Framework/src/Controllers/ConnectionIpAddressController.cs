/*
 * Decides which IP address to connect to. Without an RTU it asks the user through a connection
 * setup dialog run on the owning window's UI thread. With an RTU it uses the RTU's debug address
 * for its processor when a debug-port connection is set up, and otherwise the address from the
 * connection setup parameters.
 */
using System.Windows.Forms;
using Zalnemex.Utilities;
using Zalnemex.Utilities.Logging;
using RtuAdmin.App.Framework.Views;
using RtuAdmin.App.Utilities;

namespace RtuAdmin.App.Framework.Controllers
{
	public class ConnectionIpAddressController
	{
		private readonly IConnectionSettings _appConnectionSettings;
		private readonly IToolboxBranding _branding;
		private readonly IConnectionSetupParams _connSetupParams;
		private readonly IOwningWindow _parentView;
		private readonly IRtu _rtu;
		private readonly ISelectByDiscoveryController _selectByDiscovery;

		public ConnectionIpAddressController(IRtu rtu, ISelectByDiscoveryController selectByDiscovery, IConnectionSettings appConnectionSettings,
		                                     IConnectionSetupParams connSetupParams, IToolboxBranding branding, IOwningWindow parentView)
		{
			_rtu = rtu;
			_selectByDiscovery = selectByDiscovery;
			_appConnectionSettings = appConnectionSettings;
			_connSetupParams = connSetupParams;
			_branding = branding;
			_parentView = parentView;
		}

		private string AskIpAddress()
		{
			string addr = null;
			// Invoke is synchronous, so addr is filled in before it returns; a dialog closed with
			// anything but OK leaves it null.
			_parentView.Dispatcher.Invoke(() =>
			                              {
																			var dialog = new ConnectionSetupForm(_appConnectionSettings, _branding, _selectByDiscovery, ZenmezoLogger.GetRootLogger("Root.UI"));
																			dialog.SetupNoUseRtu(_appConnectionSettings.PreviousRtuIpAddress);
																			DialogResult q = dialog.ShowDialog(_parentView);
																			if (q == DialogResult.OK)
																			{
																				addr = dialog.IpAddress;
																			}
			                              });
			return addr;
		}

		public IpAddress GetIpAddress()
		{
			if (_rtu == null)
			{
				return new IpAddress(AskIpAddress());
			}
			var addr = string.Empty;
			if (_rtu != null)
			{
				// A debug-port connection reads the address from the RTU for its processor id
				// instead of using the configured address.
				if (_connSetupParams.ConnectionType == ConnectionSetupType.DebugPort)
				{
					addr = _rtu.GetDebugIpAddress(_rtu.ProcessorId);
				}
				else
				{
					addr = _connSetupParams.IpAddress;
				}
			}
			return new IpAddress(addr);
		}
	}
}
