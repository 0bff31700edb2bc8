/*
 * Binds a fixed token to a command queue, so callers invoke actions without passing the token, and
 * reports whether the caller must go through the queue.
 */
using System;

namespace RtuAdmin.App.Framework.Synchronisation
{
    public class CommandDispatcher : ICommandDispatcher
    {
        readonly ICommandQueue _commandQueue;
        readonly object _token;
 
        public CommandDispatcher(object token, ICommandQueue commandQueue)
        {
            _token = token;
            _commandQueue = commandQueue;
        }

        public IQueuedOperation Invoke(Action action, CommandQueuePriority priority = CommandQueuePriority.Normal)
        {
            // Always passes an empty name for the queued operation.
            return _commandQueue.Invoke(_token, action, priority, "");
        }

        public bool InvokeRequired
        {
            get { return _commandQueue.InvokeRequired; }
        }
    }
}
