/*
 * Watches a folder tree and tells a listener, through the command queue, that files changed. File
 * system events only mark changes as pending and restart a one-shot 50 ms timer, so a burst of
 * events produces one notification. When the timer fires, one OnChange call is queued and moved to
 * the top. A busy flag then blocks further notifications until OnCompleted clears it.
 * SuspendNotifications and ResumeNotifications hold notifications back while they are counted.
 * Start must come before suspending or stopping, Stop before Close, and each resume must match a
 * suspend.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Timers;
using RtuAdmin.App.Framework.Exceptions;
using RtuAdmin.App.Framework.Synchronisation;
using RtuAdmin.App.Utilities;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.App.Framework.Security
{
    public class FilesWatcher : IFilesWatcher, ICompletedListener<IFilesWatcher>
    {
        /// <summary>
        /// Checked only in ResumeNotifications after the decrement, so twelve suspends followed by
        /// one resume leave eleven and throw.
        /// </summary>
        private const int MaxSuspendCount = 10;
        private readonly TimeSpan _delayTime = TimeSpan.FromMilliseconds(50);
        private readonly ICommandQueue _commandQueue;
        private readonly ILogger _logger;
        private readonly Timer _timer;
        private readonly object _syncRoot = new object();
        /// <summary>
        /// Set when a notification is queued and cleared in OnCompleted; while set, timer ticks
        /// only reschedule.
        /// </summary>
        private bool _busy;
        private string _folder;
        private bool _hasPendingChanges;
        private IChangeListener<IFilesWatcher> _listener;
        private int _suspendNotificationsCount;
        private FileSystemWatcher _watcher;

        public FilesWatcher(ICommandQueue commandQueue, ILogger logger)
        {
            _commandQueue = commandQueue;
            _logger = logger.GetChild("Watcher");
            // Ticks are marshalled onto the command queue's synchronizing object. AutoReset false
            // makes each start fire once, so events at 0, 30 and 60 ms give one tick at about 110
            // ms.
            _timer = new Timer
                     {
                         SynchronizingObject = (ISynchronizeInvoke)commandQueue.SynchronizingObject,
                         AutoReset = false,
                         Interval = _delayTime.TotalMilliseconds,
                         Enabled = true
                     };
            _timer.Elapsed += TimerElapsed;
        }

        private bool Stopped
        {
            get { return _watcher == null; }
        }

        /// <summary>
        /// Clears the busy flag and restarts the timer, so changes marked while the notification
        /// ran are delivered on the next tick.
        /// </summary>
        void ICompletedListener<IFilesWatcher>.OnCompleted(IFilesWatcher result)
        {
            if (_busy)
            {
                _busy = false;
                if (!Stopped)
                {
                    ResetTimer();
                }
            }
        }

        public void Start(string folder, IChangeListener<IFilesWatcher> listener)
        {
            lock (_syncRoot)
            {
                // Folder and listener are assigned before the running check, so a second Start
                // replaces the listener even though it then throws.
                _folder = folder;
                _listener = listener;

                if (_watcher != null)
                {
                    throw new InvalidOperationException("File watcher already running.");
                }

                _watcher = new FileSystemWatcher
                           {
                               NotifyFilter = NotifyFilters.FileName | NotifyFilters.DirectoryName | NotifyFilters.LastWrite |
                                              NotifyFilters.CreationTime,
                               Path = _folder,
                               IncludeSubdirectories = true
                           };
                _watcher.Changed += OnChanged;
                _watcher.Created += OnChanged;
                _watcher.Deleted += OnChanged;
                _watcher.Renamed += OnRenamed;

                // Raising is enabled only after all handlers are attached.
                _watcher.EnableRaisingEvents = true;
            }
        }

        public void Stop()
        {
            lock (_syncRoot)
            {
                if (_watcher == null)
                {
                    throw new InvalidOperationException("File watch not running.");
                }

                // Clearing the listener means later ticks or Flush queue nothing, and nulling
                // _watcher makes Stopped true for handlers still in flight.
                _commandQueue.Remove(this);
                _listener = null;
                _watcher.EnableRaisingEvents = false;
                _watcher.Changed -= OnChanged;
                _watcher.Created -= OnChanged;
                _watcher.Deleted -= OnChanged;
                _watcher.Renamed -= OnRenamed;
                _watcher = null;
                _timer.Stop();
            }
        }

        /// <summary>
        /// Only checks state: every suspend must have been resumed and Stop must have been called.
        /// </summary>
        public void Close()
        {
            if (_suspendNotificationsCount != 0)
            {
                throw new InvalidOperationException("Close while suspended.");
            }
            if (_watcher != null)
            {
                throw new InvalidOperationException("Close without stop.");
            }
        }

        /// <summary>
        /// Blocks until the queued notification finishes. Unlike TimerElapsed, it ignores the busy
        /// flag and suspensions and leaves _hasPendingChanges set.
        /// </summary>
        public void Flush()
        {
            _logger.Debug("Flushing");
            if (_hasPendingChanges)
            {
                NotifyChanged(_listener).Wait();
            }
        }

        /// <summary>
        /// Suspending requires a running watcher, otherwise RtuAdminException is thrown.
        /// </summary>
        public void SuspendNotifications()
        {
            lock (_syncRoot)
            {
                if (_watcher == null)
                {
                    throw new RtuAdminException();
                }
                _suspendNotificationsCount++;
            }
        }

        /// <summary>
        /// When stopped, this returns without touching the count.
        /// </summary>
        public void ResumeNotifications()
        {
            bool resetTimer;
            lock (_syncRoot)
            {
                if (_watcher == null)
                {
                    return;
                }

                // Only the last matching resume restarts the timer: with two suspends, 2→1 does
                // nothing and 1→0 resets.
                resetTimer = --_suspendNotificationsCount == 0;

                if (_suspendNotificationsCount < 0 || _suspendNotificationsCount > MaxSuspendCount)
                {
                    throw new RtuAdminException("Mismatched suspend/resumes.");
                }
            }
            if (resetTimer && !Stopped)
            {
                ResetTimer();
            }
        }

        /// <summary>
        /// Claims pending changes under the lock and calls NotifyChanged outside it. With nothing
        /// pending or while suspended, the listener stays null and nothing is queued. Suspended
        /// changes remain pending until ResumeNotifications restarts the timer.
        /// </summary>
        private void TimerElapsed(object sender, ElapsedEventArgs e)
        {
            IChangeListener<IFilesWatcher> listener = null;
            lock (_syncRoot)
            {
                if (Stopped)
                {
                    return;
                }
                if (_busy)
                {
                    ResetTimer();
                    return;
                }
                if (_watcher != null && _hasPendingChanges && _suspendNotificationsCount == 0)
                {
                    _hasPendingChanges = false;
                    _busy = true;
                    listener = _listener;
                }
            }
            NotifyChanged(listener);
        }

        /// <summary>
        /// A null listener yields a NullSyncPoint, so callers such as Flush can still Wait on the
        /// result.
        /// </summary>
        private IQueuedOperation NotifyChanged(IChangeListener<IFilesWatcher> listener)
        {
            if (listener != null)
            {
                var op = _commandQueue.Enqueue(new SynchronisedCommand<IFilesWatcher>(
                    this,
                    () => listener.OnChange(this),
                    () => true,
                    this,
                    CommandQueuePriority.Normal,
                    "File watcher - on change"));
                // Moves this watcher's command ahead of others already in the queue.
                _commandQueue.MoveToTop(this);
                return op;
            }
            return new NullSyncPoint();
        }

        /// <summary>
        /// Stop then Start restarts the full 50 ms interval instead of keeping the remaining time.
        /// </summary>
        private void ResetTimer()
        {
            _timer.Stop();
            if (!Stopped)
            {
                _timer.Start();
            }
        }

        /// <summary>
        /// Renames skip the extension filter that OnChanged applies.
        /// </summary>
        private void OnRenamed(object sender, RenamedEventArgs e)
        {
            lock (_syncRoot)
            {
                if (Stopped)
                {
                    return;
                }
                _hasPendingChanges = true;
            }
            ResetTimer();
        }

        private void OnChanged(object sender, FileSystemEventArgs e)
        {
            var resetTimer = false;
            lock (_syncRoot)
            {
                if (Stopped)
                {
                    return;
                }
                // The extension is lower-cased before lookup, so "Data.TMP" is checked as ".tmp".
                var extension = Path.GetExtension(e.Name).ToLower();
                if (ProjectManifest.FileExtExclusions.ContainsKey(extension))
                {
                    return;
                }
                // Changed events on a directory are ignored, while created, deleted or renamed
                // directories still count.
                if (e.ChangeType == WatcherChangeTypes.Changed && Directory.Exists(e.FullPath))
                {
                    return;
                }
                _hasPendingChanges = true;
                resetTimer = true;
            }
            if (resetTimer && !Stopped)
            {
                ResetTimer();
            }
        }
    }
}
