using System;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Framework.Runners;
using RtuAdmin.App.Utilities;

namespace RtuAdmin.PortPassThrus.Runners
{
    /// <summary>
    /// Shows one view model at a time: Start makes it with the factory and shows it, unless one
    /// is still showing; Stop closes it. Its run statuses go on to the listener given to Start.
    /// </summary>
    public class SingletonViewModelRunner : IRunner<IViewModel>, IListener<RunStatus>
    {
        private readonly Func<IViewModel> _factory;
        private IListener<RunStatus> _listener;
        private IViewModel _viewModel;

        public SingletonViewModelRunner(Func<IViewModel> factory)
        {
            _factory = factory;
        }

        public void Start(IListener<RunStatus> listener)
        {
            if (_viewModel != null)
            {
                return;
            }
            _listener = listener;
            _viewModel = _factory();
            _viewModel.Show(this);
        }

        public void Stop()
        {
            if (_viewModel != null)
            {
                _viewModel.Close();
            }
        }

        void IChangeListener<RunStatus>.OnChange(RunStatus state)
        {
            if (state.State == RunningState.Stopped)
            {
                _viewModel = null;
            }
            _listener.OnChange(state);
        }
    }
}
