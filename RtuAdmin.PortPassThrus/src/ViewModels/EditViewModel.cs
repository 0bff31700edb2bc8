/*
 * Wraps an inner view model in a modal EditView window owned by a native parent handle, and turns
 * the window's lifecycle into RunStatus notifications. Show reports Starting, subscribes to
 * Closed, reports Running, then blocks in ShowDialog. When the window closes, OnClosed closes the
 * inner view model and reports Stopped with a result taken from DialogResult. HasErrors copies the
 * inner view model's value on each of its property changes.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Interop;
using Zalnemex.Utilities.Logging;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Framework.Runners;
using RtuAdmin.App.Framework.ModelLayer.Models;
using RtuAdmin.PortPassThrus.Views;

namespace RtuAdmin.PortPassThrus.ViewModels
{
    public class EditViewModel : ObservableModelBase, IViewModel
    {
        private readonly IViewModel _inner;
        private readonly ILogger _logger;
        private readonly EditView _view;
        private IListener<RunStatus> _stateListener;

        public EditViewModel(IViewModel inner, ILogger logger, IntPtr win32ParentHandle)
        {
            _inner = inner;
            _logger = logger;
            _inner.PropertyChanged += InnerPropertyChanged;
            _view = new EditView(this);
            // The helper is not kept because setting Owner is its only effect: the WPF dialog is
            // owned by the native parent window.
            new WindowInteropHelper(_view) { Owner = win32ParentHandle };
        }


        public UIElement InnerView
        {
            get { return _inner.View; }
        }


        public UIElement View
        {
            get { return _view; }
        }


        public bool HasErrors { get; private set; }


        public bool? Result
        {
            // Stays null until the window sets a DialogResult.
            get { return _view.DialogResult; }
        }


        public void Close()
        {
            _logger.Trace("Closing");
            _view.Close();
        }


        public void Show(IListener<RunStatus> listener)
        {
            _stateListener = listener;
            _stateListener.OnChange(new RunStatus { State = RunningState.Starting });
            // ShowDialog blocks until the window closes, so the Closed handler and the Running
            // status must both come before it.
            _view.Closed += OnClosed;
            _stateListener.OnChange(new RunStatus { State = RunningState.Running });
            _view.ShowDialog();
        }


        private void InnerPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Copied on every property change of the inner view model, not only on changes of
            // HasErrors.
            HasErrors = _inner.HasErrors;
        }


        private void OnClosed(object sender, EventArgs e)
        {
            _inner.Close();
            // DialogResult true gives Apply, false gives Close, and null gives Invalid.
            RunResult result = _view.DialogResult.HasValue
                                    ? _view.DialogResult.Value ? RunResult.Apply : RunResult.Close
                                    : RunResult.Invalid;
            _logger.Info("Closing edit view - {0}.", result);
            _stateListener.OnChange(new RunStatus { Result = result, State = RunningState.Stopped });
        }
    }
}
