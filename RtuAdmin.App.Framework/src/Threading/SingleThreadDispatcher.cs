using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using RtuAdmin.App.Framework.Synchronisation;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.App.Framework.Threading
{
    /// <summary>
    /// A thread of its own that runs the delegates handed to it one at a time, in order; used as
    /// a timer's synchronizing object so that its Elapsed handler never runs on two threads at
    /// once. Close ends the thread and drops the delegates not yet run.
    /// </summary>
    public class SingleThreadDispatcher : ISynchronousDispatcher
    {
        private readonly ILogger _logger;
        private readonly Thread _thread;
        private readonly Queue<WorkItem> _work = new Queue<WorkItem>();
        private bool _closed;

        public SingleThreadDispatcher(ILogger logger, string name)
        {
            _logger = logger;
            _thread = new Thread(Run) {Name = name, IsBackground = true};
            _thread.Start();
        }

        public bool InvokeRequired
        {
            get { return Thread.CurrentThread != _thread; }
        }

        public IAsyncResult BeginInvoke(Delegate method, object[] args)
        {
            var item = new WorkItem(method, args);
            lock (_work)
            {
                if (_closed)
                {
                    _logger.Debug("Dispatcher '{0}' closed; call to {1} dropped.", _thread.Name, method.Method.Name);
                    item.Drop();
                    return item;
                }
                _work.Enqueue(item);
                Monitor.Pulse(_work);
            }
            return item;
        }

        public object EndInvoke(IAsyncResult result)
        {
            var item = (WorkItem) result;
            item.AsyncWaitHandle.WaitOne();
            if (item.Error != null)
            {
                throw new System.Reflection.TargetInvocationException(item.Error);
            }
            return item.AsyncState;
        }

        public object Invoke(Delegate method, object[] args)
        {
            if (!InvokeRequired)
            {
                return method.DynamicInvoke(args);
            }
            return EndInvoke(BeginInvoke(method, args));
        }

        public void Close()
        {
            lock (_work)
            {
                if (_closed)
                {
                    return;
                }
                _closed = true;
                Monitor.Pulse(_work);
            }
        }

        private void Run()
        {
            while (true)
            {
                WorkItem item;
                lock (_work)
                {
                    while (_work.Count == 0 && !_closed)
                    {
                        Monitor.Wait(_work);
                    }
                    if (_closed)
                    {
                        while (_work.Count > 0)
                        {
                            _work.Dequeue().Drop();
                        }
                        return;
                    }
                    item = _work.Dequeue();
                }
                item.Run();
                if (item.Error != null)
                {
                    _logger.ErrorException(string.Format("Exception on dispatcher '{0}'.", _thread.Name), item.Error);
                }
            }
        }

        private sealed class WorkItem : IAsyncResult
        {
            private readonly Delegate _method;
            private readonly object[] _args;
            private readonly ManualResetEvent _done = new ManualResetEvent(false);

            public WorkItem(Delegate method, object[] args)
            {
                _method = method;
                _args = args;
            }

            public Exception Error { get; private set; }

            public object AsyncState { get; private set; }

            public WaitHandle AsyncWaitHandle
            {
                get { return _done; }
            }

            public bool CompletedSynchronously
            {
                get { return false; }
            }

            public bool IsCompleted
            {
                get { return _done.WaitOne(0); }
            }

            public void Run()
            {
                try
                {
                    AsyncState = _method.DynamicInvoke(_args);
                }
                catch (System.Reflection.TargetInvocationException e)
                {
                    Error = e.InnerException;
                }
                catch (Exception e)
                {
                    Error = e;
                }
                _done.Set();
            }

            public void Drop()
            {
                Error = new ObjectDisposedException("SingleThreadDispatcher");
                _done.Set();
            }
        }
    }
}
