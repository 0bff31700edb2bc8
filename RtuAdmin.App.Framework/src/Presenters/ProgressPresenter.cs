using System;
using IxvoRio.NWorkflow;
using IxvoRio.NWorkflow.ProgressMonitoring;
using RtuAdmin.App.Framework.Views;
using RtuAdmin.App.Framework.Workflows;
using RtuAdmin.App.Utilities;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.App.Framework.Presenters
{
    /// <summary>
    /// Shows a monitored activity in a progress view from its start, with the texts of its steps.
    /// The strategy says whether the view shows a percentage or a running (marquee) bar, and
    /// whether, once the activity has ended (a failure is shown in the view), the view closes by
    /// itself or waits for the user. The monitored activity is told it is complete once the view
    /// is done.
    /// </summary>
    public class ProgressPresenter : IScopedProgressListener, IProgressPresenter, IViewListener
    {
        private readonly string _caption;
        private readonly Func<IProgressView> _createView;
        private readonly Func<IProgressPresenterStrategy> _getStrategy;
        private readonly Func<IOwningWindow> _getParent;
        private readonly ILogger _logger;
        private readonly object _syncRoot = new object();
        private bool _activityCompleted;
        private ICompletedListener _completedListener;
        private bool _completionSent;
        private string _lastStatus;
        private IProgressPresenterStrategy _strategy;
        private IProgressView _view;

        public ProgressPresenter(Func<IOwningWindow> getParent, Func<IProgressView> createView,
                                 Func<IProgressPresenterStrategy> getStrategy, string caption, ILogger logger)
        {
            _getParent = getParent;
            _createView = createView;
            _getStrategy = getStrategy;
            _caption = caption;
            _logger = logger.GetChild("UI.Progress");
        }

        public bool ErrorsDisplayed { get; private set; }

        private IProgressPresenterStrategy Strategy
        {
            get { return _strategy ?? (_strategy = _getStrategy()); }
        }

        public void Start(IActivityListener<WorkflowResult> listener)
        {
            lock (_syncRoot)
            {
                _activityCompleted = false;
                _completionSent = false;
                _completedListener = null;
                _lastStatus = string.Empty;
                ErrorsDisplayed = false;
            }
            ShowView();
        }

        /// <summary>
        /// The activity has ended; the listener hears of it once the view is done.
        /// </summary>
        public void Stop(ICompletedListener listener)
        {
            bool closeNow;
            lock (_syncRoot)
            {
                _completedListener = listener;
                closeNow = _completionSent;
            }
            if (closeNow)
            {
                CloseView();
            }
        }

        public void OnProgress(IActivityProgress progress)
        {
            ShowStatus(ProgressEventMessageFormatter.Format(progress), progress.Completed);
        }

        public void OnProgress(string stepName, IProgress progress)
        {
            ShowStatus(ProgressEventMessageFormatter.Format(progress), progress.Completed);
        }

        /// <summary>
        /// Reads the result, shows a failure, then either closes the view or waits for the user.
        /// </summary>
        public void OnCompleted(IActivity<WorkflowResult> activity)
        {
            lock (_syncRoot)
            {
                _activityCompleted = true;
                if (_completedListener == null)
                {
                    _completedListener = activity as ICompletedListener;
                }
            }

            var result = activity.End();
            _logger.Info("'{0}' ended: {1}.", _caption, result);
            if (result != WorkflowResult.Succeeded)
            {
                ShowErrors(string.IsNullOrEmpty(_lastStatus) ? string.Format("{0} did not complete ({1}).", _caption, result) : _lastStatus);
            }

            if (Strategy.WillAutomaticallyClose(this))
            {
                CloseView();
                SendCompletion();
            }
            else
            {
                UpdateView(view =>
                {
                    // A running bar stops with the activity: full when it succeeded, else empty.
                    if (!Strategy.ShowProgress())
                    {
                        view.SetProgress(result == WorkflowResult.Succeeded ? 100 : 0);
                    }
                    view.ShowOkButton();
                });
            }
        }

        public void Close()
        {
            CloseView();
        }

        void IViewListener.OnLoaded()
        {
        }

        CanClose IViewListener.OnClosing()
        {
            // The view stays open while the activity runs.
            lock (_syncRoot)
            {
                return _activityCompleted ? CanClose.Yes : CanClose.No;
            }
        }

        void IViewListener.OnClosed()
        {
            lock (_syncRoot)
            {
                _view = null;
            }
            SendCompletion();
        }

        private void SendCompletion()
        {
            ICompletedListener listener;
            lock (_syncRoot)
            {
                if (_completionSent || !_activityCompleted)
                {
                    return;
                }
                _completionSent = true;
                listener = _completedListener;
            }
            if (listener != null)
            {
                listener.OnCompleted();
            }
        }

        private void ShowStatus(string status, double completed)
        {
            // A step with nothing to show (a hidden step) leaves the last shown text in place.
            if (!string.IsNullOrEmpty(status))
            {
                _lastStatus = status;
            }
            UpdateView(view =>
            {
                view.SetStatusText(_lastStatus);
                if (Strategy.ShowProgress())
                {
                    view.SetProgress(completed * 100);
                }
            });
        }

        private void ShowErrors(string errors)
        {
            ShowView();
            ErrorsDisplayed = true;
            UpdateView(view => view.IndicateError(errors));
        }

        private void ShowView()
        {
            var parent = _getParent();
            parent.Dispatcher.Invoke(() =>
            {
                lock (_syncRoot)
                {
                    if (_view != null)
                    {
                        return;
                    }
                    _view = _createView();
                }
                _view.SetListeners(this);
                _view.SetCaption(_caption);
                _view.SetStatusText(_lastStatus);
                if (!Strategy.ShowProgress())
                {
                    _view.SetProgressBarToMarqueeStyle();
                }
                _view.ShowView(parent, _logger);
            });
        }

        private void UpdateView(Action<IProgressView> update)
        {
            IProgressView view;
            lock (_syncRoot)
            {
                view = _view;
            }
            if (view != null)
            {
                view.Dispatcher.Invoke(() => update(view));
            }
        }

        private void CloseView()
        {
            IProgressView view;
            lock (_syncRoot)
            {
                view = _view;
                _view = null;
            }
            if (view != null)
            {
                view.Dispatcher.Invoke(view.Close);
            }
        }
    }
}
