using System;
using RtuAdmin.App.Utilities;

namespace RtuAdmin.App.Framework.Synchronisation
{
    /// <summary>
    /// The command queue may be used when scheduling tasks on a background thread. The 
    /// command queue is itself treated as a synchronised object. All operations on it
    /// occur on the background thread.
    /// </summary>
    public interface ICommandQueue
    {
        bool InvokeRequired { get; }
        ISynchronousDispatcher SynchronizingObject { get; }

        /// <summary>
        /// Moves the commands tied to the token up to the front of the queue.
        /// </summary>
        void MoveToTop(object token);
        IQueuedOperation Enqueue(ISynchronisedCommand item);
        /// <summary>
        /// Drops the queued commands tied to the token.
        /// </summary>
        void Remove(object token);
        /// <summary>
        /// Invoke runs the command and waits for it; Enqueue only adds it to the queue.
        /// </summary>
        IQueuedOperation Invoke(ISynchronisedCommand command);

        IQueuedOperation Invoke<T>(
            T token,
            Action action,
            CommandQueuePriority priority,
            string name = "");

        /// <summary>
        /// Number of commands still queued for the token.
        /// </summary>
        int Count(object token);

        IQueuedOperation Enqueue<T>(
            T token,
            Action action,
            CommandQueuePriority priority,
            string name = "");

        /// <summary>
        /// Stops the queue; commands enqueued after this are not run.
        /// </summary>
        void Close();
    }
}
