using System;
using System.Windows.Input;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Framework.Context;
using RtuAdmin.App.Framework.Controllers;
using RtuAdmin.App.Framework.ModelLayer.Models;
using RtuAdmin.App.Framework.ModelLayer.Repositories;
using RtuAdmin.App.Framework.Subscriptions;
using RtuAdmin.App.Utilities;
using RtuAdmin.PortPassThrus.Runners;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.PortPassThrus.Commands
{
    /// <summary>
    /// Adds a pass-through to the one selected RTU through PortPassThruAddRunner (a new route
    /// edited in a modal dialog); disabled while that dialog is open.
    /// </summary>
    public class AddPortPassThruCommand : CommandBase, ICommand, IChangeListener<SelectedContextChangedEvent>, IListener<RunStatus>
    {
        private readonly PortPassThruAddRunner _runner;
        private bool _rtuSelected;
        private bool _running;

        public AddPortPassThruCommand(ICurrentContextService contextService, IModelRepositories repositories,
            INavigationController navigationController, ISubscriptionService subscriptionService, IntPtr win32ParentHandle, ILogger logger)
        {
            _runner = new PortPassThruAddRunner(contextService, repositories, navigationController, logger, win32ParentHandle);
        }

        public void Close()
        {
            _runner.Stop();
        }

        public void Execute(object parameter)
        {
            _runner.Start(this);
        }

        public void OnChange(SelectedContextChangedEvent state)
        {
            _rtuSelected = state.SelectedItems.GetSingle<IRtuModel>() != null;
            OnCanExecuteChange(!_running && _rtuSelected);
        }

        void IChangeListener<RunStatus>.OnChange(RunStatus state)
        {
            _running = state.State == RunningState.Running;
            OnCanExecuteChange(!_running && _rtuSelected);
        }
    }
}
