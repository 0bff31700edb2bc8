using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using RtuAdmin.App.Framework.Synchronisation;
using RtuAdmin.App.Utilities;

namespace RtuAdmin.App
{
    /// <summary>
    /// The background thread the project command queue runs on: delegates handed to it run one at
    /// a time, in order, on that thread.
    /// </summary>
    public class CommandQueueThread : ISynchronousDispatcher
    {
        private readonly Queue<WorkItem> _work = new Queue<WorkItem>();
        private readonly Thread _thread;

        public CommandQueueThread(string name)
        {
            _thread = new Thread(Run) {Name = name, IsBackground = true};
            _thread.Start();
        }

        public bool InvokeRequired => Thread.CurrentThread != _thread;

        public IAsyncResult BeginInvoke(Delegate method, object[] args)
        {
            var item = new WorkItem(method, args);
            lock (_work)
            {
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

        private void Run()
        {
            while (true)
            {
                WorkItem item;
                lock (_work)
                {
                    while (_work.Count == 0)
                    {
                        Monitor.Wait(_work);
                    }
                    item = _work.Dequeue();
                }
                item.Run();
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

            public WaitHandle AsyncWaitHandle => _done;

            public bool CompletedSynchronously => false;

            public bool IsCompleted => _done.WaitOne(0);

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
        }
    }
}
