/*
 * Tracks validation errors for a set of registered validators and shows them through one
 * ErrorProvider. It keeps a count of controls currently showing an error and tells an
 * IChangeListener whether any errors remain. Validators register once and then call SetError or
 * ClearError with the integer handle they received. Suspend makes both calls do nothing until
 * Resume re-evaluates every validator.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using RtuAdmin.App.Utilities;

namespace RtuAdmin.App.Framework.ErrorValidation
{
    public class ValidationController
    {
        private readonly ErrorProvider _errorProvider;
        private readonly IChangeListener<ErrorStateId> _listener;
        private readonly Dictionary<int, IValidator> _managedControls = new Dictionary<int, IValidator>();

        private int _errorCount;
        private bool _suspended;

        public ValidationController(ErrorProvider errorProvider, IChangeListener<ErrorStateId> listener)
        {
            _errorProvider = errorProvider;
            _listener = listener;
        }

        private ErrorStateId ErrorState
        {
            get
            {
                if (_errorCount == 0)
                {
                    return ErrorStateId.NoErrors;
                }
                return ErrorStateId.HasErrors;
            }
        }

        public AutoValidate AutoValidationMode
        {
            get { return AutoValidate.EnablePreventFocusChange; }
        }

        /// <summary>
        /// Acts only when the control currently shows an error, so clearing twice does not push the
        /// count below the real number. After a clear, every validator is evaluated again before
        /// the new state is reported. For example, with two controls in error the count goes from 2
        /// to 1 and the listener still receives HasErrors.
        /// </summary>
        public void ClearError(int handle)
        {
            if (_suspended)
            {
                return;
            }

            Control control = _managedControls[handle].Control;
            if (!string.IsNullOrEmpty(_errorProvider.GetError(control)))
            {
                _errorProvider.SetError(control, "");
                _errorCount--;
                ReValidate();
                _listener.OnChange(ErrorState);
            }
        }

        /// <summary>
        /// Handles are the dictionary size at the time of registration, so they run 0, 1, 2 and so
        /// on in order of registration.
        /// </summary>
        public int Register(IValidator validator)
        {
            var handle = _managedControls.Count;
            _managedControls.Add(handle, validator);
            return handle;
        }

        /// <summary>
        /// Setting the message a control already shows changes nothing. Replacing one message with
        /// another updates the text without increasing the count, because the count grows only when
        /// the control had no message before.
        /// </summary>
        public void SetError(int handle, string message)
        {
            if (_suspended)
            {
                return;
            }

            Control control = _managedControls[handle].Control;
            string existingErrorMessage = _errorProvider.GetError(control);
            if (!message.Equals(existingErrorMessage, StringComparison.InvariantCulture))
            {
                _errorProvider.SetIconPadding(control, 5);
                _errorProvider.SetError(control, message);
                _listener.OnChange(ErrorStateId.HasErrors);
                if (string.IsNullOrEmpty(existingErrorMessage))
                {
                    _errorCount++;
                }
            }
        }

        private void ReValidate()
        {
            // Evaluate can call back into SetError and ClearError, which can call ReValidate
            // again. Iterating a copy of the validators keeps the loop from enumerating the
            // dictionary directly while those calls run.
            var internalErrorList = new List<IValidator>(_managedControls.Values);
            foreach (IValidator validator in internalErrorList)
            {
                validator.Evaluate();
            }
        }

        public void Suspend()
        {
            _suspended = true;
        }

        public void Resume()
        {
            _suspended = false;
            ReValidate();
        }
    }
}
