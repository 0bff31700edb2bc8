/*
 * Runs commands one at a time on a dispatcher's thread, in priority order. Callers on any thread
 * add, remove or reorder commands under _syncRoot. A one-shot System.Timers timer has its Elapsed
 * event marshalled through the dispatcher. Each tick dequeues and runs one command, then rearms
 * the timer: after 1 ms if a command ran, or after 25 ms if the queue was idle or the command
 * threw. The listener is told after every change and every execution, always outside the lock.
 * Close stops the ticking and empties the queue.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Timers;
using RtuAdmin.App.Framework.Workflows;
using RtuAdmin.App.Utilities;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.App.Framework.Synchronisation
{
    public class CommandQueue : ICommandQueue
    {
        private readonly ISynchronizeInvoke _dispatcher;
        private readonly IChangeListener<ICommandQueue> _listener;
        private readonly ILogger _logger;
        private readonly Timer _tickTimer;
        private readonly TimeSpan _activeTickPeriod = TimeSpan.FromMilliseconds(1);
        private readonly TimeSpan _idleTickPeriod = TimeSpan.FromMilliseconds(25);
        /// <summary>
        /// Kept ordered by descending numeric priority. Equal priorities keep the order in which
        /// they arrived.
        /// </summary>
        private readonly List<ISynchronisedCommand> _list = new List<ISynchronisedCommand>();
        private readonly object _syncRoot = new object();
        private bool _running = true;

        public CommandQueue(ISynchronousDispatcher dispatcher, IChangeListener<ICommandQueue> listener, ILogger logger)
        {
            _dispatcher = dispatcher;
            _listener = listener;
            _logger = logger.GetChild("Queue");
            SynchronizingObject = dispatcher;

            // AutoReset is false, so the timer fires once per Start. OnTick restarts it, which
            // stops ticks from overlapping.
            _tickTimer = new Timer
            {
                SynchronizingObject = _dispatcher,
                AutoReset = false,
                Interval = _idleTickPeriod.TotalMilliseconds,
                Enabled = true
            };
            _tickTimer.Elapsed += OnTick;
        }

        public void Close()
        {
            lock (_syncRoot)
            {
                _running = false;
                _tickTimer.Stop();
                _list.Clear();
            }
        }

        public ISynchronousDispatcher SynchronizingObject { get; private set; }

        public int Count(object token)
        {
            lock (_syncRoot)
            {
                return FindCommands(token).Count();
            }
        }

        /// <summary>
        /// Commands that can no longer execute are dropped rather than reinserted. A valid command
        /// goes in ahead of the first item with equal or lower priority. For priorities [3,3,1], a
        /// moved 3 lands at index 0.
        /// </summary>
        private void MoveCommandToTop(ISynchronisedCommand command)
        {
            _list.Remove(command);
            if (command.CanExecute)
            {
                var insertIndex = _list.FindIndex(x => (int) x.Priority <= (int) command.Priority);
                Insert(insertIndex, command);
            }
            else
            {
                _logger.Warn("Skipping item in queue.");
            }
        }

        public void MoveToTop(object token)
        {
            var isDirty = false;
            lock (_syncRoot)
            {
                // Matches are processed last-first. Each one goes in front of the previous ones,
                // so their relative order survives: matched A then B ends as A, B. ToArray takes
                // the matches before the list is changed.
                var commands = FindCommands(token).Reverse().ToArray();
                foreach (var command in commands)
                {
                    isDirty = true;
                    MoveCommandToTop(command);
                }
            }
            if (isDirty)
                _listener.OnChange(this);
        }

        public IQueuedOperation Enqueue(ISynchronisedCommand command)
        {
            var queuedCommand = new SynchronisedCommandWaitDecorator(command, _logger);
            int insertIndex;
            lock (_syncRoot)
            {
                // Inserts before the first item with strictly lower priority, so the new command
                // follows its equals. For [3,3,1] and a new 3, FindIndex returns 2, giving
                // [3,3,new,1]. With no lower item, the index is -1 and the command is appended.
                insertIndex = _list.FindIndex(x => (int) x.Priority < (int) command.Priority);
                Insert(insertIndex, queuedCommand);
            }
            _listener.OnChange(this);
            return queuedCommand;
        }

        private void Insert(int insertIndex, ISynchronisedCommand command)
        {
            if (insertIndex == -1)
            {
                _list.Add(command);
            }
            else
            {
                _list.Insert(insertIndex, command);
            }
        }

        public void Remove(object token)
        {
            lock (_syncRoot)
            {
                // The matches are copied first, because removing from _list while the lazy Where
                // enumerates it would throw.
                foreach (var command in FindCommands(token).ToArray())
                {
                    _list.Remove(command);
                }
            }
            // The listener is notified even when no command matched.
            _listener.OnChange(this);
        }

        public IQueuedOperation Enqueue<T>(T token, Action action, CommandQueuePriority priority, string name = "")
        {
            return Enqueue(new SynchronisedCommand<T>(token, action, () => true, new NullCompletedListener<T>(), priority, name));
        }

        public IQueuedOperation Invoke<T>(T token, Action action, CommandQueuePriority priority, string name = "")
        {
            return Invoke(new SynchronisedCommand<T>(token, action, () => true, new NullCompletedListener<T>(), priority, name));
        }

        public bool InvokeRequired
        {
            get { return _dispatcher.InvokeRequired; }
        }

        /// <summary>
        /// On the dispatcher's thread the command runs at once and synchronously. From any other
        /// thread it is queued and runs on a later tick.
        /// </summary>
        public IQueuedOperation Invoke(ISynchronisedCommand command)
        {
            var queuedCommand = new SynchronisedCommandWaitDecorator(command, _logger);
            if (_dispatcher.InvokeRequired)
                Enqueue(queuedCommand);
            else
                queuedCommand.Execute();
            return queuedCommand;
        }

        /// <summary>
        /// The finally block rearms the timer even if dequeuing or the listener throws. It skips
        /// rearming when Close ran during execution.
        /// </summary>
        private void OnTick(object sender, ElapsedEventArgs e)
        {
            _tickTimer.Stop();
            if (!_running)
            {
                return;
            }

            var nextTickPeriod = _idleTickPeriod;
            try
            {
                nextTickPeriod = ExecuteNextCommand();
            }
            finally
            {
                _tickTimer.Interval = nextTickPeriod.TotalMilliseconds;
                if (_running)
                {
                    _tickTimer.Start();
                }
            }
        }

        private TimeSpan ExecuteNextCommand()
        {
            var nextTickPeriod = _idleTickPeriod;
            var nextCommand = Dequeue();
            if (nextCommand != null)
            {
                try
                {
                    // Runs outside the lock, so other threads can enqueue while the command
                    // executes. A throwing command is logged and leaves the idle period in place.
                    nextCommand.Execute();
                    nextTickPeriod = _activeTickPeriod;
                }
                catch (Exception e)
                {
                    _logger.ErrorException("Exception thrown while executing command.", e);
                }
                finally
                {
                    _listener.OnChange(this);
                }
            }
            return nextTickPeriod;
        }

        /// <summary>
        /// Pops from the front and discards any command whose CanExecute is false. Returns null
        /// once the list is empty.
        /// </summary>
        private ISynchronisedCommand Dequeue()
        {
            lock (_syncRoot)
            {
                while (_list.Count > 0)
                {
                    var nextCommand = _list[0];
                    _list.RemoveAt(0);
                    if (nextCommand.CanExecute)
                    {
                        return nextCommand;
                    }
                    _logger.Debug<string, int>("Discarding item '{0}' in queue, {1} items in the queue.", nextCommand.ToString(), _list.Count);
                }
            }
            return null;
        }

        /// <summary>
        /// The result is lazy. Callers must enumerate it while holding _syncRoot.
        /// </summary>
        private IEnumerable<ISynchronisedCommand> FindCommands(object token)
        {
            return _list.Where(x => x.TokenEquals(token));
        }
    }
}
