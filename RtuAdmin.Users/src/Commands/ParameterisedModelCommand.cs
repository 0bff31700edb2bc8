/*
 * Gives model commands a shared way to turn a binding parameter into a typed item array and to
 * test those items against the focused selection. Subclasses register themselves with the context
 * service. Each OnChange recomputes CanExecute against the event's focused items and raises
 * CanExecuteChanged only when the answer flips.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Framework.Binding;
using RtuAdmin.App.Framework.Context;
using RtuAdmin.App.Utilities;

namespace RtuAdmin.Users.Commands
{
    /// <summary>
    ///  Base class for commands that act on types, but use their operands in a Command Parameter (supplied by the binding)
    /// </summary>
    /// <typeparam name="T">The type that is expected to be passed in as the parameter</typeparam>
    public abstract class ParameterisedModelCommand<T> : CommandBase where T : class
    {
        protected readonly ICurrentContextService ContextService;
        /// <summary>
        /// Starts false, so the first OnChange that yields true raises the event, while a first
        /// false does not.
        /// </summary>
        private bool _priorCanExecute;

        #region ICommand Members

        public event EventHandler CanExecuteChanged;
        public abstract bool CanExecute(object parameter);

        #endregion

        protected ParameterisedModelCommand(ICurrentContextService contextService)
        {
            ContextService = contextService;
        }

        public void OnChange(SelectedContextChangedEvent state)
        {
            var result = CanExecute(state.FocusedItems);
            if (_priorCanExecute != result)
            {
                _priorCanExecute = result;
                var handler = CanExecuteChanged;
                if (handler != null)
                {
                    handler(this, new EventArgs());
                }
            }
        }

        /// <summary>
        /// A single T becomes a one-element array. Any other enumerable is filtered with OfType,
        /// which drops nulls and non-T elements, so [a, "x", b] gives [a, b]. Null or any other
        /// object returns null.
        /// </summary>
        protected T[] GetItems(object parameter)
        {
            if (parameter == null)
            {
                return null;
            }

            var single = parameter as T;

            if (single != null)
            {
                return new[] {single};
            }

            var multiple = parameter as IEnumerable;

            if (multiple != null)
            {
                return multiple.OfType<T>().ToArray();
            }

            return null;
        }

        protected ILookup<T, T> GetFocusedItems()
        {
            var forModels = ContextService.GetFocusedItems<T>();
            // Keying the lookup by the item itself lets callers use Contains as a membership test
            // under the default equality of T.
            return forModels.ToLookup(k => k);
        }
    }
}
