/*
 * Counts listeners handed out by GetListener and forwards each completion to one outer listener,
 * letting a thread block until every handed-out listener has reported.
 */
using System;
using System.Threading;
using RtuAdmin.App.Framework.Exceptions;
using RtuAdmin.App.Framework.Workflows;

namespace RtuAdmin.App.Framework.Synchronisation
{
    public class GroupListener<T> : IDisposable
    {
        /// <summary>
        /// One shared inner listener is returned by every GetListener call; the counter, not
        /// distinct objects, tracks outstanding work.
        /// </summary>
        readonly InnerListener _inner;
        ICompletedListener<T> _outer;
        int _waitingCount;

        public GroupListener(ICompletedListener<T> outer)
        {
            _outer = outer;
            _inner = new InnerListener(this);
        }

        public void Dispose()
        {
            // Later completions are still counted but no longer forwarded to the original
            // listener.
            _outer = new NullCompletedListener<T>();
        }

        /// <summary>
        /// Polls every 10 ms until each listener from GetListener has completed once; the count is
        /// updated atomically across threads.
        /// </summary>
        public void WaitUntilAllDone()
        {
            while (Volatile.Read(ref _waitingCount) > 0)
            {
                Thread.Sleep(10);
            }
        }

        public ICompletedListener<T> GetListener()
        {
            // Each call adds one expected completion, so it must come before the matching work can
            // complete, or a wait may return early.
            Interlocked.Increment(ref _waitingCount);
            return _inner;
        }

        void OnCompleted(T result)
        {
            // The count is decremented before the outer listener runs, so a waiter can resume
            // while forwarding is still in progress.
            Interlocked.Decrement(ref _waitingCount);
            _outer.OnCompleted(result);
        }

        class InnerListener : ICompletedListener<T>
        {
            readonly GroupListener<T> _groupListener;

            public InnerListener(GroupListener<T> groupListener)
            {
                _groupListener = groupListener;
            }

            void ICompletedListener<T>.OnCompleted(T result)
            {
                _groupListener.OnCompleted(result);
            }
        }
    }
}
