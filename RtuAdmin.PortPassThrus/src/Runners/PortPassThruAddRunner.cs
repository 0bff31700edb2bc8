/*
 * Runs an add dialog that creates a new port pass-through on the selected RTU. Each Start builds a
 * fresh SingletonViewModelRunner and registers this object as its listener. The factory inserts a
 * new model into the repository. It fills in the first available Ethernet and serial ports and a
 * free port number, then wraps the model in an EditViewModel. When the dialog stops, the inserted
 * model is deleted unless the result is Apply, and marked Modified if it is. Every status is then
 * forwarded to the caller's listener.
 */
using System;
using System.Linq;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Framework.Context;
using RtuAdmin.App.Framework.Controllers;
using RtuAdmin.App.Framework.DataLayer;
using RtuAdmin.App.Framework.ModelLayer.Models;
using RtuAdmin.App.Framework.ModelLayer.Repositories;
using RtuAdmin.App.Framework.Runners;
using RtuAdmin.PortPassThrus.ViewModels;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.PortPassThrus.Runners
{
    public class PortPassThruAddRunner : IRunner<PortPassThruModel>, IListener<RunStatus>
    {
        private readonly ICurrentContextService _contextService;
        private readonly ILogger _logger;
        private readonly IModelRepositories _repositories;
        private readonly INavigationController _navigationController;
        private readonly IntPtr _win32ParentHandle;
        private SingletonViewModelRunner _inner;
        private IListener<RunStatus> _listener;
        private IPortPassThruModel _model;

        public PortPassThruAddRunner(ICurrentContextService contextService, IModelRepositories repositories,
            INavigationController navigationController, ILogger logger, IntPtr win32ParentHandle)
        {
            _contextService = contextService;
            _repositories = repositories;
            _navigationController = navigationController;
            _logger = logger;
            _win32ParentHandle = win32ParentHandle;
        }


        public void Start(IListener<RunStatus> listener)
        {
            _listener = listener;
            _inner = new SingletonViewModelRunner(NewRouteViewModelFactory);
            _inner.Start(this);
        }


        public void Stop()
        {
            // Before the first Start there is no inner runner to stop.
            if (_inner != null)
            {
                _inner.Stop();
            }
        }


        /// <summary>
        /// Searches for a port number that no other pass-through on the same RTU uses, comparing
        /// RTUs by Token. Each candidate costs one repository search. For example, if 4000 and 4001
        /// are taken, the result is 4002.
        /// </summary>
        private int GetFreePortNumber(IEntity rtu)
        {
            int portNumber = 4000;
            while (_repositories.PortPassThrus.SearchFor(x => x.Rtu.Token == rtu.Token && x.PortNumber == portNumber)
                .Any())
            {
                // After 65535 the search wraps to 2000. For example, if 65535 is taken, 2000 is
                // the next candidate.
                portNumber = portNumber >= 65535 ? 2000 : portNumber + 1;
            }
            return portNumber;
        }


        private IViewModel NewRouteViewModelFactory()
        {
            var rtu = _contextService.SelectedItems.GetSingle<IRtuModel>();
            var ports = new TerminalServerPortsContextService(_contextService, _logger);
            // First() throws InvalidOperationException when no Ethernet port, or below no serial
            // port, is available.
            var firstEthernetPort = ports.GetAvailableEthernetPorts().First();
            var firstSerialPort = ports.GetAvailableSerialPorts().First();
            var portNumber = GetFreePortNumber(rtu);
            // The model stays in the repository while the dialog is open; OnChange deletes it if
            // the dialog is not applied.
            _model = _repositories.PortPassThrus.InsertNew();
            _model.Rtu = rtu;
            _model.EthernetPort = firstEthernetPort;
            _model.SerialPort = firstSerialPort;
            _model.PortNumber = portNumber;
            _model.EntityState = EntityState.Inserted;
            var editViewModel = new EditViewModel(
                new PortPassThruEditViewModel(_contextService, _model, _navigationController, _logger), _logger,
                _win32ParentHandle);
            return editViewModel;
        }


        void RtuAdmin.App.Utilities.IChangeListener<RunStatus>.OnChange(RunStatus state)
        {
            // Clearing _model afterwards means cleanup happens once per created model; later
            // statuses are only forwarded.
            if (state.State == RunningState.Stopped && _model != null)
            {
                if (state.Result != RunResult.Apply)
                {
                    _repositories.PortPassThrus.Delete(_model);
                }
                else
                {
                    _model.EntityState = EntityState.Modified;
                }
                _model = null;
            }
            // Every status is forwarded, including Starting and Running, so the caller sees the
            // same sequence as the inner runner.
            _listener.OnChange(state);
        }
    }
}
