/*
 * Runs an action at Normal priority unless told otherwise and returns a queued operation;
 * InvokeRequired says whether the caller must go through Invoke.
 */
using System;

namespace RtuAdmin.App.Framework.Synchronisation
{
    public interface ICommandDispatcher
    {
        bool InvokeRequired { get; }
        IQueuedOperation Invoke(Action action, CommandQueuePriority priority = CommandQueuePriority.Normal);
    }
}
