/*
 * Coalesces repeated BeginInvoke calls into a single queued run of the action on the invoker's
 * thread. Three calls made before the invoker gets to it produce one run.
 */
using System;
using System.ComponentModel;

namespace RtuAdmin.App.Framework.Threading
{
    public class AsynchronousSingletonInvoker
    {
        private readonly Action _action;
        private readonly ISynchronizeInvoke _invoker;
        private readonly object _syncRoot = new object();
        private bool _pending;

        public AsynchronousSingletonInvoker(Action action, ISynchronizeInvoke invoker)
        {
            _action = action;
            _invoker = invoker;
        }

        public void BeginInvoke()
        {
            var invoke = false;
            lock (_syncRoot)
            {
                invoke = !_pending;
                _pending = true;
            }
            if (invoke)
                _invoker.BeginInvoke(new Action(Invoke), new object[0]);
        }

        private void Invoke()
        {
            // The flag is cleared before the action runs, so a BeginInvoke made during the action
            // queues another run.
            _pending = false;
            _action();
        }
    }
}
