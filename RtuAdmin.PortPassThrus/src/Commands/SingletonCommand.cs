using System.Windows.Input;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Framework.Context;
using RtuAdmin.App.Framework.Runners;
using RtuAdmin.App.Utilities;
using RtuAdmin.PortPassThrus.SelectionConditions;

namespace RtuAdmin.PortPassThrus.Commands
{
    /// <summary>
    /// Starts its runner while the selection condition holds; disabled while the runner runs.
    /// </summary>
    public class SingletonCommand<T> : CommandBase, ICommand, IChangeListener<SelectedContextChangedEvent>, IListener<RunStatus>
    {
        private readonly ISelectionCondition _condition;
        private readonly IRunner<T> _runner;
        private bool _running;

        public SingletonCommand(ISelectionCondition condition, IRunner<T> runner)
        {
            _condition = condition;
            _runner = runner;
        }

        public void Execute(object parameter)
        {
            _runner.Start(this);
        }

        public void Close()
        {
            _runner.Stop();
        }

        public void OnChange(SelectedContextChangedEvent state)
        {
            _condition.OnChange(state);
            OnCanExecuteChange(!_running && _condition.IsSatisfied);
        }

        void IChangeListener<RunStatus>.OnChange(RunStatus state)
        {
            _running = state.State == RunningState.Running;
            OnCanExecuteChange(!_running && _condition.IsSatisfied);
        }
    }
}
