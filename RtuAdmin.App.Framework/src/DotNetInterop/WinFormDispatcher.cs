/*
 * Runs actions on a Windows Forms form's UI thread and holds them back until the form has a window
 * handle. While no handle exists, Invoke and BeginInvoke put actions in a shared queue. The form's
 * Load handler drains that queue in order. Invoke also queues while earlier actions are still
 * pending, so it never runs ahead of them. A cross-thread Invoke runs synchronously through
 * Control.Invoke, and the calling thread's managed id is recorded while the call is in progress so
 * a second one from the same thread is rejected.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using RtuAdmin.App.Framework.Exceptions;
using RtuAdmin.App.Utilities;

namespace RtuAdmin.App.Framework.DotNetInterop
{
    public class WinFormDispatcher : IDispatcher
    {
        private readonly Form _control;
        /// <summary>
        /// Holds the managed ids of threads that are blocked in a synchronous cross-thread call;
        /// only the presence of a key is checked.
        /// </summary>
        private readonly Dictionary<int, bool> _crossThreadInvokeIds = new Dictionary<int, bool>();
        /// <summary>
        /// Holds actions waiting for the Load event; it is also the lock object for every access to
        /// the queue.
        /// </summary>
        private readonly Queue<Action> _pendingActions = new Queue<Action>();

        public WinFormDispatcher(Form control)
        {
            _control = control;
            // Subscribing here means actions queued before the handle exists run when the form
            // loads.
            _control.Load += OnLoaded;
        }

        public void Invoke(Action action)
        {
            // Invoke on a disposed form drops the action silently, with no exception.
            if (_control.IsDisposed)
            {
                return;
            }
            lock (_pendingActions)
            {
                // Queueing whenever actions are pending keeps them in order: if A was queued
                // before the handle existed, a later B is queued behind A rather than running
                // first.
                if (!_control.IsHandleCreated || _pendingActions.Count > 0)
                {
                    _pendingActions.Enqueue(action);
                    return;
                }
            }
            if (_control.InvokeRequired)
            {
                CrossThreadInvoke(action);
            }
            else
            {
                // This throws unless the current thread is named "MainUI", so the UI thread must
                // carry that name for same-thread calls to work.
                AssertIsRunningInUiThread();
                action.Invoke();
            }
        }

        public void BeginInvoke(Action action)
        {
            lock (_pendingActions)
            {
                if (!_control.IsHandleCreated)
                {
                    _pendingActions.Enqueue(action);
                    return;
                }
            }
            // Unlike Invoke, this path does not check for disposal or for pending actions; it
            // posts straight to the control once the handle exists.
            _control.BeginInvoke(action);
        }

        public bool InvokeRequired
        {
            get { return _control.InvokeRequired; }
        }

        private void OnLoaded(object sender, EventArgs e)
        {
            // Dequeues one action at a time under the lock and runs it outside the lock, so an
            // action can queue more work without deadlocking; actions added during the drain also
            // run before the loop ends.
            while (true)
            {
                Action next;
                lock (_pendingActions)
                {
                    if (_pendingActions.Count == 0)
                    {
                        return;
                    }
                    next = _pendingActions.Dequeue();
                }
                next.Invoke();
            }
        }

        public static void AssertIsRunningInUiThread()
        {
            if (Thread.CurrentThread.Name != "MainUI")
            {
                throw new RtuAdminException("UI thread required.");
            }
        }

        private void CrossThreadInvoke(Action action)
        {
            var tid = Thread.CurrentThread.ManagedThreadId;
            lock (_crossThreadInvokeIds)
            {
                // A thread already in the dictionary is still waiting on an earlier cross-thread
                // call, so the call is refused with RtuAdminException.
                if (_crossThreadInvokeIds.ContainsKey(tid))
                {
                    throw new RtuAdminException("Double cross thread invoke.");
                }
                _crossThreadInvokeIds.Add(tid, true);
            }
            try
            {
                // Control.Invoke blocks this thread until the action has finished on the UI
                // thread.
                _control.Invoke(action);
            }
            finally
            {
                // The thread's id is removed even if the action throws.
                lock (_crossThreadInvokeIds)
                {
                    _crossThreadInvokeIds.Remove(tid);
                }
            }
        }
    }
}
