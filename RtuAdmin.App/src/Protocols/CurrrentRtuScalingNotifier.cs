/*
 * Forwards each I/O scaling item change to the IsaGraf object of the project's selected RTU,
 * looking up the selection on every call so that it follows selection changes.
 */
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.App.Protocols
{
    internal class CurrrentRtuScalingNotifier : RtuAdmin.App.Utilities.IChangeListener<RtuAdmin.App.IoScaling.IoScalingItem>
    {
        readonly ILogger _logger;
        private readonly ToolboxProject _project;

        public CurrrentRtuScalingNotifier(ToolboxProject project, ILogger logger)
        {
            _project = project;
            _logger = logger;
        }

        public void OnChange(RtuAdmin.App.IoScaling.IoScalingItem item)
        {
            _project.Rtus.SelectedRtu.IsaGraf.OnChange(item);
        }
    }
}
