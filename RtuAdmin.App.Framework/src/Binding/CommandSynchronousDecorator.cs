using System.Threading;
using RtuAdmin.App.Framework.DotNetInterop;
using RtuAdmin.App.Utilities;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.App.Framework.Binding
{
    /// <summary>
    /// Runs an asynchronous command and waits for its completion, so that Succeeded can be read as
    /// soon as Execute returns. The wait ends early, cancelling the command, when the lifecycle
    /// scope stops being active. Must not be called on the thread the command reports back on.
    /// </summary>
    public class CommandSynchronousDecorator<T> : WinformCommandBase, ICommandExecuteListener<T>, IChangeListener<ILifecycleScope>
        where T : IAsynchronousWinformCommand<T>
    {
        private readonly ManualResetEvent _completed = new ManualResetEvent(false);
        private readonly T _inner;
        private readonly IChangedBroadcaster<ILifecycleScope> _lifecycleScope;
        private readonly ILogger _logger;

        public CommandSynchronousDecorator(T inner, IChangedBroadcaster<ILifecycleScope> lifecycleScope, ILogger logger)
        {
            _inner = inner;
            _lifecycleScope = lifecycleScope;
            _logger = logger;
        }

        public bool Succeeded { get; private set; }

        public override void Execute(object parameter)
        {
            Succeeded = false;
            _completed.Reset();
            IsBusy = true;
            _lifecycleScope.AddListener(this);
            try
            {
                _inner.Execute(this);
                _completed.WaitOne();
            }
            finally
            {
                _lifecycleScope.RemoveListener(this);
                IsBusy = false;
            }
        }

        public void OnCompleted(T command, bool succeeded)
        {
            Succeeded = succeeded;
            _completed.Set();
        }

        public void OnChange(ILifecycleScope scope)
        {
            if (scope.IsActive)
            {
                return;
            }
            _logger.Info("Lifecycle scope ended. Cancelling command.");
            _inner.Cancel();
            _completed.Set();
        }
    }
}
