using System.Linq;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Framework.Context;
using RtuAdmin.App.Framework.Controllers;
using RtuAdmin.App.Framework.ModelLayer.Models;
using RtuAdmin.App.Framework.Security.RBAC;
using ILogger = Zalnemex.Utilities.Logging.ILogger;

namespace RtuAdmin.App.Workspaces
{
    /// <summary>
    /// The FTA server that has the focus: its address, port, reply time and the RTUs it serves.
    /// </summary>
    public class SeFtaDetailsWinformsPane : ListPane
    {
        private readonly ISeFtaModel _fta;

        public SeFtaDetailsWinformsPane(ICurrentContextService contextService, IAccessControl accessControl, INavigationController navigation,
            IViewOptionsController viewOptions, ChangeBroadcaster<PreSaveNotificationEvent> preSaveBroadcaster, ILogger logger)
            : base("FTA server", "Setting", "Value")
        {
            _fta = contextService.GetFocusedItems<ISeFtaModel>().FirstOrDefault();
            Reload();
        }

        public override void Reload()
        {
            if (_fta == null)
            {
                return;
            }
            SetItems(new[]
            {
                new[] {"Name", _fta.Name},
                new[] {"IP address", _fta.IpAddress},
                new[] {"Port", _fta.PortNumber.ToString()},
                new[] {"Wait for reply", _fta.WaitForReplyTime.ToString()},
                new[] {"RTUs", _fta.FtaRtuConfigurations.Count.ToString()}
            }, x => x);
        }
    }
}
