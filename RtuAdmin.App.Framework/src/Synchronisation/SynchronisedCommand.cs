/*
 * Wraps an action as a queueable command with a priority, a token and a completion listener.
 * Execute runs the action and then tells the listener the command finished, passing the token.
 */
using System;
using System.Security.Permissions;

namespace RtuAdmin.App.Framework.Synchronisation
{
    public class SynchronisedCommand<T> : ISynchronisedCommand
    {
        readonly Action _action;
        readonly Func<bool> _canExecute;
        readonly ICompletedListener<T> _listener;
        readonly string _name;
        readonly T _token;

        public SynchronisedCommand(T token, Action action, Func<bool> canExecute, ICompletedListener<T> listener, CommandQueuePriority priority, string name)
        {
            Priority = priority;
            _token = token;
            _action = action;
            _canExecute = canExecute;
            _listener = listener;
            _name = name;
        }

        public override string ToString() {
            return _name;
        }

        public CommandQueuePriority Priority { get; private set; }

        public bool CanExecute
        {
            // Evaluated on every read, so the answer can change between checks.
            get { return _canExecute(); }
        }

        public void Execute() {
            _action();
            // If the action throws, this line is skipped and the listener is never told the
            // command finished.
            _listener.OnCompleted(_token);
        }

        public bool TokenEquals(object other) {
            // The comparison is made against the token only, not the action or listener.
            return _token.Equals(other);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Combines listener and token hashes; unchecked lets the multiply by 397 wrap on
                // overflow instead of throwing.
                return ((_listener != null ? _listener.GetHashCode() : 0)*397) ^
                       (_token != null ? _token.GetHashCode() : 0);
            }
        }
    }
}
