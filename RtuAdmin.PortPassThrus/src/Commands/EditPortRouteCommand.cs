/*
 * Provides the edit action for a focused port pass-through. It is enabled only while the focus
 * condition is satisfied and no edit dialog is running. Execute takes a repository restore point
 * and starts a singleton runner that builds an edit dialog around the focused model. When the
 * runner leaves the Running state, the restore point is discarded on Apply and rolled back on any
 * other result. Close detaches the condition from the context service and stops the runner.
 */
using System;
using RtuAdmin.App.Utilities;
using RtuAdmin.PortPassThrus.Runners;
using RtuAdmin.PortPassThrus.SelectionConditions;
using RtuAdmin.PortPassThrus.ViewModels;
using System.Windows.Input;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Framework.Context;
using RtuAdmin.App.Framework.Controllers;
using RtuAdmin.App.Framework.ModelLayer.Repositories;
using RtuAdmin.App.Framework.ModelLayer.Models;
using RtuAdmin.App.Framework.Runners;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.PortPassThrus.Commands
{
    public class EditPortRouteCommand : CommandBase, IChangeListener<SelectedContextChangedEvent>, ICommand,
        IListener<RunStatus>
    {
        private readonly OneFocusedCondition<PortPassThruModel> _condition;
        private readonly ICurrentContextService _contextService;
        private readonly IModelRepositories _repositories;
        private readonly ILogger _logger;
        private readonly SingletonViewModelRunner _runner;
        private bool _running;

        public EditPortRouteCommand(ICurrentContextService contextService, IModelRepositories repositories,
            INavigationController navigationController, IntPtr win32ParentHandle, ILogger logger)
        {
            _contextService = contextService;
            _repositories = repositories;
            _logger = logger;
            _condition = new OneFocusedCondition<PortPassThruModel>();
            // The factory is a lambda, so the focused model is read whenever the runner invokes
            // it, not when the command is constructed.
            _runner = new SingletonViewModelRunner(() => new EditViewModel(
                                                        new PortPassThruEditViewModel(_contextService,
                                                                _contextService.FocusedItems.GetSingle<PortPassThruModel>
                                                                (), navigationController, _logger), _logger, win32ParentHandle));
            // The condition listens to context changes, so its IsSatisfied follows the current
            // focus.
            _contextService.AddListener(_condition);
        }


        public void Close()
        {
            _contextService.RemoveListener(_condition);
            _runner.Stop();
        }


        public void Execute(object parameter)
        {
            // The restore point is taken before the dialog opens and is resolved in the RunStatus
            // handler once the dialog stops.
            _repositories.SetRestorePoint();
            _runner.Start(this);
        }


        public void OnChange(SelectedContextChangedEvent state)
        {
            OnCanExecuteChange(_condition.IsSatisfied);
        }


        void IChangeListener<RunStatus>.OnChange(RunStatus state)
        {
            bool wasRunning = _running;
            _running = state.State == RunningState.Running;
            // Acts only on the edge from Running to not running. A Starting status leaves _running
            // false, as it was before, so it is ignored; Running sets it true; the following
            // Stopped is the one transition handled. A repeated Stopped does not restore twice.
            if ((!_running) && (_running != wasRunning))
            {
                if (state.Result == RunResult.Apply)
                {
                    _repositories.DiscardRestorePoint();
                }
                else
                {
                    // Every result other than Apply, including Close and Invalid, rolls the
                    // repositories back.
                    _repositories.RestoreFromLastRestorePoint();
                }
            }
            UpdateCanExecute();
        }


        private void UpdateCanExecute()
        {
            // The command stays disabled while a dialog is running, so a second restore point
            // cannot be taken in the middle of an edit.
            OnCanExecuteChange((!_running) && _condition.IsSatisfied);
        }
    }
}
