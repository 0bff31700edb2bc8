/*
 * Validates one NumericUpDown and reports its state through a shared ValidationController. While
 * the user types an invalid value, the error is held back for 2.5 seconds by a Windows Forms
 * timer, whose ticks arrive on the UI thread. A value that becomes valid clears an error at once.
 * When focus tries to leave with an invalid value, the error is shown and the focus change is
 * cancelled.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace RtuAdmin.App.Framework.ErrorValidation
{
    public class NumericUpDownValidator : IValidator
    {
        private readonly ValidationController _errorController;
        private readonly int _handle;
        private readonly Func<bool> _isValid;
        private readonly string _message;
        private readonly Timer _timer;

        private bool _hasError;
        private readonly TimeSpan _errorDelayWhileUserEditing = TimeSpan.FromSeconds(2.5);

        public NumericUpDownValidator(NumericUpDown control, ValidationController errorController, Func<bool> isValid, string message)
        {
            _errorController = errorController;
            _isValid = isValid;
            _message = message;
            // 2.5 seconds becomes an Interval of 2500 ms, the wait between the last qualifying
            // keystroke and an error being shown.
            _timer = new Timer {Interval = (int) _errorDelayWhileUserEditing.TotalMilliseconds};
            _timer.Tick += OnTimerTick;

            control.Validating += OnValidating;
            control.Validated += OnValidated;
            control.TextChanged += OnTextChanged;
            control.GotFocus += OnGotFocus;

            Control = control;
            // Control is assigned before registering, so the handle the controller hands back maps
            // to a validator whose Control is already set when SetError or ClearError looks it up.
            _handle = _errorController.Register(this);
        }

        public Control Control { get; private set; }

        public void Evaluate()
        {
            if (_isValid())
            {
                ClearError();
            }
            else
            {
                SetError();
            }
        }

        /// <summary>
        /// Stops any pending delayed check when the event fires while the control does not report
        /// itself as focused.
        /// </summary>
        private void OnGotFocus(object sender, EventArgs e)
        {
            if (!Control.Focused)
            {
                _timer.Stop();
            }
        }

        private void OnTimerTick(object sender, EventArgs e)
        {
            _timer.Stop();
            Evaluate();
        }

        /// <summary>
        /// An error is shown only after the delay, but a shown error is removed as soon as the
        /// value becomes valid. The timer starts only while the control has focus, has no error and
        /// holds an invalid value.
        /// </summary>
        private void OnTextChanged(object sender, EventArgs e)
        {
            if (_hasError && _isValid())
            {
                Evaluate();
            }
            if (Control.Focused && !_hasError && !_isValid())
            {
                _timer.Start();
            }
        }

        private void OnValidated(object sender, EventArgs e)
        {
            ClearError();
        }

        private void ClearError()
        {
            _hasError = false;
            _errorController.ClearError(_handle);
        }

        /// <summary>
        /// Cancelling the event keeps focus on the control while its value is invalid. Stopping the
        /// timer first prevents a late tick from evaluating again after this decision.
        /// </summary>
        private void OnValidating(object sender, CancelEventArgs e)
        {
            _timer.Stop();
            if (!_isValid())
            {
                SetError();
                e.Cancel = true;
            }
        }

        private void SetError()
        {
            _hasError = true;
            _errorController.SetError(_handle, _message);
        }
    }
}
