using System.Linq;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Framework.Context;
using RtuAdmin.App.Framework.ModelLayer.Models;
using RtuAdmin.App.Framework.ModelLayer.Repositories;
using RtuAdmin.App.Framework.Runners;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.PortPassThrus.Runners
{
    /// <summary>
    /// Deletes the focused pass-throughs from the repository.
    /// </summary>
    public class PortRouteRemoveRunner : IRunner<IPortPassThruModel>
    {
        private readonly ICurrentContextService _contextService;
        private readonly IModelRepositories _repositories;
        private readonly ILogger _logger;

        public PortRouteRemoveRunner(ICurrentContextService contextService, IModelRepositories repositories, ILogger logger)
        {
            _contextService = contextService;
            _repositories = repositories;
            _logger = logger;
        }

        public void Start(IListener<RunStatus> listener)
        {
            listener.OnChange(new RunStatus { State = RunningState.Running });
            foreach (var passThru in _contextService.FocusedItems.Get<IPortPassThruModel>().ToArray())
            {
                _logger.Info("Removing port pass-through {0}.", passThru.PortNumber);
                _repositories.PortPassThrus.Delete(passThru);
            }
            listener.OnChange(new RunStatus { Result = RunResult.Apply, State = RunningState.Stopped });
        }

        public void Stop()
        {
        }
    }
}
