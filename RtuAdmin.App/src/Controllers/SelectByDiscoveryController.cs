using System.Windows.Forms;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Framework.Security.RBAC;
using RtuAdmin.App.Framework.Views;
using ILogger = Zalnemex.Utilities.Logging.ILogger;

namespace RtuAdmin.App.Controllers
{
    /// <summary>
    /// Lets the user pick an RTU found by discovery; the connection goes to its address.
    /// </summary>
    public class SelectByDiscoveryController : ISelectByDiscoveryController
    {
        private readonly ILogger _logger;
        private readonly IAccessControl _accessControl;
        private readonly IApplicationOperations _operations;

        public SelectByDiscoveryController(ILogger logger, IAccessControl accessControl, IApplicationOperations operations)
        {
            _logger = logger;
            _accessControl = accessControl;
            _operations = operations;
        }

        /// <summary>
        /// Empty parameters when the user cancels.
        /// </summary>
        public RtuConnectionParams Run(IWin32Window parent)
        {
            using (var form = new DiscoveryForm(_logger, _accessControl, _operations))
            {
                if (form.ShowDialog(parent) == DialogResult.OK && form.SelectedAddress != null)
                {
                    return new RtuConnectionParams {IpAddress = form.SelectedAddress};
                }
            }
            return new RtuConnectionParams();
        }
    }
}
