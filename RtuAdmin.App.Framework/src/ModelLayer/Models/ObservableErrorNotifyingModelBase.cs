/*
 * Adds INotifyDataErrorInfo to observable models by rerunning DataAnnotations validation on a
 * thread-pool task after every PropertyChanged. Validate runs under a lock: it validates all
 * properties, drops error entries for members that no longer fail, then replaces the message list
 * of each failing member, raising ErrorsChanged for each key it touches. GetErrors and HasErrors
 * read the concurrent dictionary without taking the lock. ErrorsChanged handlers therefore run on
 * a background thread, not the thread that changed the property.
 */
namespace RtuAdmin.App.Framework.ModelLayer.Models
{
    using System;
    using System.Collections;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.ComponentModel.DataAnnotations;
    using System.Linq;
    using System.Threading.Tasks;

    public abstract class ObservableErrorNotifyingModelBase : ObservableModelBase, INotifyDataErrorInfo
    {
        /// <summary>
        /// Keyed by member name; each list holds that member's current error messages.
        /// </summary>
        private readonly ConcurrentDictionary<string, List<string>> _errors = new ConcurrentDictionary<string, List<string>>();
        private readonly object _syncLock = new object();
        private EventHandler<DataErrorsChangedEventArgs> _errorsChanged;


        protected ObservableErrorNotifyingModelBase()
        {
            // Every property change starts validation; the returned task is not awaited, so an
            // exception inside Validate goes unobserved.
            PropertyChanged += OnPropertyChanged;
        }


        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            ValidateAsync();
        }


        #region Interface Members: INotifyDataErrorInfo

        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged
        {
            add
            {
                // Lock-free subscription: combine with the current delegate, publish it with
                // CompareExchange, and retry if another thread swapped the field in between.
                var handler = _errorsChanged;
                EventHandler<DataErrorsChangedEventArgs> desired;
                do
                {
                    desired = handler;
                    var newHandler = (EventHandler<DataErrorsChangedEventArgs>) Delegate.Combine(desired, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref _errorsChanged, newHandler, desired);
                }
                while (handler != desired);
            }
            remove
            {
                var handler = _errorsChanged;
                EventHandler<DataErrorsChangedEventArgs> desired;
                do
                {
                    desired = handler;
                    var newHandler = (EventHandler<DataErrorsChangedEventArgs>) Delegate.Remove(desired, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref _errorsChanged, newHandler, desired);
                }
                while (handler != desired);
            }
        }
        public void OnErrorsChanged(string propertyName)
        {
            // Copying the field first keeps a concurrent unsubscribe from nulling it between the
            // check and the call.
            var handler = _errorsChanged;
            if (handler != null)
            {
                handler(this, new DataErrorsChangedEventArgs(propertyName));
            }
        }

        public IEnumerable GetErrors(string propertyName)
        {
            // A blank name returns an empty array, because entity-level errors are not tracked; a
            // member with no entry returns null.
            return string.IsNullOrWhiteSpace(propertyName) ? new string[0] : _errors.TryGetValue(propertyName, out var errors) ? errors : null;
        }


        public bool HasErrors
        {
            get { return _errors.Any(kv => kv.Value != null && kv.Value.Count > 0); }
        }
        #endregion


        public Task ValidateAsync()
        {
            return Task.Run(() => Validate());
        }


        public void Validate()
        {
            lock (_syncLock)
            {
                var validationContext = new ValidationContext(this, null, null);
                var validationResults = new List<ValidationResult>();
                // Passing true checks every validation attribute on every property, not only
                // Required.
                Validator.TryValidateObject(this, validationContext, validationResults, true);

                // remove any keys that are no longer valid
                foreach (var errorKeyValue in _errors.ToList())
                {
                    // A key survives only if at least one result still names it as a member.
                    if (validationResults.All(x => x.MemberNames.All(y => y != errorKeyValue.Key)))
                    {
                        _errors.TryRemove(errorKeyValue.Key, out var removedValue);
                        OnErrorsChanged(errorKeyValue.Key);
                    }
                }

                // Flattens the results into (result, member) pairs and groups them by member, so a
                // result naming two members counts for both; for example, R1{A} and R2{A,B} give A
                // with both messages and B with only R2's message.
                var errorsDictionary = validationResults.SelectMany(r => r.MemberNames, (r, m) => new { r, m })
                    .GroupBy(t => t.m, t => t.r)
                    .Select(g => g);
                foreach (var errorDictionaryEntry in errorsDictionary)
                {
                    var messages = errorDictionaryEntry.Select(r => r.ErrorMessage).ToList();
                    if (_errors.ContainsKey(errorDictionaryEntry.Key))
                    {
                        // Remove then add replaces the list wholesale, so ErrorsChanged fires for
                        // every failing member on every pass, even when its messages are
                        // unchanged.
                        _errors.TryRemove(errorDictionaryEntry.Key, out var removeResult);
                    }
                    _errors.TryAdd(errorDictionaryEntry.Key, messages);
                    OnErrorsChanged(errorDictionaryEntry.Key);
                }
            }
        }
    }
}
