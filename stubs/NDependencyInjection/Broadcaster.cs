// Stand-in for the NDependencyInjection library (not served by any package registry): the
// broadcaster behind ISystemDefinition.Broadcasts.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using NDependencyInjection.interfaces;

namespace NDependencyInjection
{
    internal interface IListenerProviders
    {
        /// <param name="instance">the listener when it is already built, else null</param>
        void AddListenerProvider(object instance, Func<object> listener);
    }

    /// <summary>
    /// Hands each call made on Listener on to every listener, in the order they were added. A
    /// listener registered in the system is built when the first call reaches it.
    /// </summary>
    internal class Broadcaster<T> : IBroadcaster<T>, IListenerProviders
    {
        private readonly object _syncRoot = new object();
        private readonly List<Entry> _entries = new List<Entry>();
        private readonly T _listener;

        public Broadcaster()
        {
            _listener = (T) new BroadcastProxy(this).GetTransparentProxy();
        }

        public T Listener
        {
            get { return _listener; }
        }

        public void AddListeners(params T[] listeners)
        {
            lock (_syncRoot)
            {
                foreach (T listener in listeners)
                {
                    T added = listener;
                    _entries.Add(new Entry(added, () => added));
                }
            }
        }

        public void RemoveListeners(params T[] listeners)
        {
            lock (_syncRoot)
            {
                foreach (T listener in listeners)
                    _entries.RemoveAll(entry => ReferenceEquals(entry.Instance, listener));
            }
        }

        public void AddListenerProvider(object instance, Func<object> listener)
        {
            lock (_syncRoot)
            {
                _entries.Add(new Entry(instance, listener));
            }
        }

        private object Dispatch(MethodInfo method, object[] arguments)
        {
            Entry[] entries;
            lock (_syncRoot)
            {
                entries = _entries.ToArray();
            }
            object result = method.ReturnType.IsValueType && method.ReturnType != typeof(void)
                ? Activator.CreateInstance(method.ReturnType)
                : null;
            foreach (Entry entry in entries)
                result = method.Invoke(entry.Get(), arguments);
            return result;
        }

        private class Entry
        {
            public readonly object Instance;
            public readonly Func<object> Get;

            public Entry(object instance, Func<object> get)
            {
                Instance = instance;
                Get = get;
            }
        }

        private class BroadcastProxy : RealProxy
        {
            private readonly Broadcaster<T> _broadcaster;

            public BroadcastProxy(Broadcaster<T> broadcaster)
                : base(typeof(T))
            {
                _broadcaster = broadcaster;
            }

            public override IMessage Invoke(IMessage message)
            {
                var call = (IMethodCallMessage) message;
                var method = (MethodInfo) call.MethodBase;
                try
                {
                    object result;
                    if (method.DeclaringType != typeof(object))
                        result = _broadcaster.Dispatch(method, call.Args);
                    else if (method.Name == "Equals")
                        result = ReferenceEquals(GetTransparentProxy(), call.InArgs[0]);
                    else
                        result = method.Invoke(this, call.InArgs);
                    return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
                }
                catch (TargetInvocationException e)
                {
                    return new ReturnMessage(e.InnerException, call);
                }
            }
        }
    }
}
