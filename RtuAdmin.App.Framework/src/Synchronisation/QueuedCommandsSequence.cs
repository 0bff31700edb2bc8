/*
 * Runs a batch of named commands on a command queue and reports once all of them have completed,
 * passing whether any reported cancellation. Enqueue only collects commands; Start sets the
 * pending count to the batch size and queues them all. Each command completes through this object
 * as its listener, which records cancellation and counts down. When the count reaches zero, the
 * finish callback is queued as one more command instead of being called directly.
 */
using System;
using System.Collections.Generic;
using RtuAdmin.App.Framework.Exceptions;
using RtuAdmin.App.Framework.Workflows;

namespace RtuAdmin.App.Framework.Synchronisation
{
    public class QueuedCommandsSequence : ICompletedListener<QueuedCommandsSequence.IQueuedCommand>
    {
        readonly ICommandQueue _commandQueue;
        readonly List<ISynchronisedCommand> _commands = new List<ISynchronisedCommand>();
        readonly Action<bool> _onFinished;
        bool _cancelled;
        int _pendingCommandsCount;

        public QueuedCommandsSequence(ICommandQueue commandQueue, Action<bool> onFinished)
        {
            _commandQueue = commandQueue;
            _onFinished = onFinished;
        }

        void ICompletedListener<IQueuedCommand>.OnCompleted(IQueuedCommand command)
        {
            // Cancellation is sticky: once any command reports it, it stays set for the rest of
            // the sequence, e.g. of three commands, if the first reports cancelled the other two
            // skip their actions and onFinished receives true.
            _cancelled |= command.IsCancelled();
            // Reaching zero is the only trigger for Finished after a non-empty Start.
            if (--_pendingCommandsCount == 0)
            {
                Finished();
            }
        }

        public void Enqueue<T>(T token, Action action, Func<T, bool> cancelledFunc, string name)
        {
            // Each command's action only runs while no earlier command has reported cancellation;
            // a skipped command still completes, so the sequence always finishes.
            _commands.Add(new SynchronisedCommand<IQueuedCommand>(
                new QueuedCommand<T>(token, cancelledFunc),
                () => { if (!_cancelled) action(); },
                () => true,
                this, CommandQueuePriority.Normal, name));
        }

        public void Start()
        {
            // A non-zero count means a previous start has not finished, so starting again throws.
            if (_pendingCommandsCount != 0)
            {
                throw new RtuAdminException();
            }

            _pendingCommandsCount = _commands.Count;
            // An empty batch finishes at once, with onFinished receiving false.
            if (_pendingCommandsCount == 0)
            {
                Finished();
            }
            else
            {
                foreach (var command in _commands)
                {
                    _commandQueue.Enqueue(command);
                }
            }
        }

        void Finished()
        {
            // The callback runs on the queue as a separate command and sees the final cancelled
            // flag.
            _commandQueue.Enqueue(new SynchronisedCommand<QueuedCommandsSequence>(
                this,
                () => _onFinished(_cancelled),
                () => true,
                new NullCompletedListener<QueuedCommandsSequence>(),
                CommandQueuePriority.Normal, "on finished"));
        }

        class QueuedCommand<T> : IQueuedCommand
        {
            readonly Func<T, bool> _cancelledFunc;
            readonly T _token;

            public QueuedCommand(T token, Func<T, bool> cancelledFunc)
            {
                _token = token;
                _cancelledFunc = cancelledFunc;
            }

            /// <summary>
            /// Called after the command's action has run, so the token is checked for cancellation
            /// once its work is done.
            /// </summary>
            public bool IsCancelled()
            {
                return _cancelledFunc(_token);
            }
        }

        public interface IQueuedCommand
        {
            bool IsCancelled();
        }
    }
}
