// Stand-in for the NDependencyInjection library (not served by any package registry): a small
// container written from the calls the program makes.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using NDependencyInjection.interfaces;

namespace NDependencyInjection
{
    /// <summary>
    /// A system of services with constructor injection. Registrations are keyed by exact type;
    /// a later registration of a type replaces the earlier one.
    /// </summary>
    public class SystemDefinition : ISystemDefinition
    {
        private readonly SystemDefinition _parent;
        private readonly object _syncRoot;
        private readonly Dictionary<Type, Func<object>> _providers = new Dictionary<Type, Func<object>>();

        public SystemDefinition()
            : this(null)
        {
        }

        private SystemDefinition(SystemDefinition parent)
        {
            _parent = parent;
            // One lock for the whole tree, so singletons that need each other are built under it
            // from any thread.
            _syncRoot = parent != null ? parent._syncRoot : new object();
        }

        public IServiceDefinition HasInstance<T>(T instance)
        {
            Func<object> get = () => instance;
            return new ServiceDefinition(this, type => get(), get, instance);
        }

        public IServiceDefinition HasSingleton<T>()
        {
            var singleton = new Singleton(this, () => Create(typeof(T), null, null));
            return new ServiceDefinition(this, singleton.GetAs, singleton.Get, null);
        }

        public IServiceDefinition HasFactory<T>()
        {
            Func<object> get = () => Create(typeof(T), null, null);
            return new ServiceDefinition(this, type => get(), get, null);
        }

        public IServiceDefinition HasSubsystem(ISubsystemBuilder subsystemBuilder)
        {
            var child = new SystemDefinition(this);
            subsystemBuilder.Build(child);
            return new ServiceDefinition(this, child.GetOwn, null, null);
        }

        public IServiceDefinition HasCollection(params ISubsystemBuilder[] subsystemBuilders)
        {
            var children = subsystemBuilders.Select(builder =>
            {
                var child = new SystemDefinition(this);
                builder.Build(child);
                return child;
            }).ToArray();
            return new ServiceDefinition(this, arrayType =>
            {
                Type elementType = arrayType.GetElementType();
                if (elementType == null)
                    throw new InvalidOperationException(string.Format("A collection provides arrays only, not {0}.", arrayType));
                Array items = Array.CreateInstance(elementType, children.Length);
                for (int i = 0; i < children.Length; i++)
                    items.SetValue(children[i].GetOwn(elementType), i);
                return items;
            }, null, null);
        }

        public IDecoratingContext Decorate<T>()
        {
            return new DecoratingContext(this, typeof(T));
        }

        public void Broadcasts<T>()
        {
            var broadcaster = new Broadcaster<T>();
            Register(typeof(T), () => broadcaster.Listener);
            Register(typeof(IBroadcaster<T>), () => broadcaster);
        }

        public T Get<T>()
        {
            return (T) Get(typeof(T));
        }

        private object Get(Type type)
        {
            Func<object> provider = FindProvider(type);
            if (provider == null)
                throw new InvalidOperationException(string.Format("Nothing in the system provides {0}.", type));
            return provider();
        }

        /// <summary>
        /// A service registered in this system itself, as a subsystem exposes it to its parent.
        /// </summary>
        private object GetOwn(Type type)
        {
            Func<object> provider;
            lock (_syncRoot)
            {
                _providers.TryGetValue(type, out provider);
            }
            if (provider == null)
                throw new InvalidOperationException(string.Format("The subsystem does not provide {0}.", type));
            return provider();
        }

        private Func<object> FindProvider(Type type)
        {
            lock (_syncRoot)
            {
                for (SystemDefinition system = this; system != null; system = system._parent)
                {
                    Func<object> provider;
                    if (system._providers.TryGetValue(type, out provider))
                        return provider;
                }
                return null;
            }
        }

        private void Register(Type type, Func<object> provider)
        {
            lock (_syncRoot)
            {
                _providers[type] = provider;
            }
        }

        /// <summary>
        /// Builds the type through its [InjectionConstructor], else its only public constructor,
        /// else the public one with most parameters. A parameter of the decorated type gets the
        /// decorated service.
        /// </summary>
        private object Create(Type type, Type decoratedType, Func<object> decorated)
        {
            ConstructorInfo[] constructors = type.GetConstructors();
            if (constructors.Length == 0)
                throw new InvalidOperationException(string.Format("{0} has no public constructor.", type));
            ConstructorInfo constructor =
                constructors.FirstOrDefault(c => c.IsDefined(typeof(InjectionConstructorAttribute), false)) ??
                constructors.OrderByDescending(c => c.GetParameters().Length).First();

            object[] arguments = constructor.GetParameters()
                .Select(p => p.ParameterType == decoratedType ? decorated() : Get(p.ParameterType))
                .ToArray();
            try
            {
                return constructor.Invoke(arguments);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        private void AddListener(Type listenerType, object instance, Func<object> listener)
        {
            Type broadcasterType = typeof(IBroadcaster<>).MakeGenericType(listenerType);
            var broadcaster = Get(broadcasterType) as IListenerProviders;
            if (broadcaster == null)
                throw new InvalidOperationException(string.Format("Nothing in the system broadcasts {0}.", listenerType));
            broadcaster.AddListenerProvider(instance, listener);
        }

        private class Singleton
        {
            private readonly SystemDefinition _system;
            private readonly Func<object> _create;
            private bool _creating;
            private bool _created;
            private object _instance;

            public Singleton(SystemDefinition system, Func<object> create)
            {
                _system = system;
                _create = create;
            }

            public object Get()
            {
                lock (_system._syncRoot)
                {
                    if (!_created)
                    {
                        if (_creating)
                            throw new InvalidOperationException("A singleton needs itself to be built.");
                        _creating = true;
                        try
                        {
                            _instance = _create();
                            _created = true;
                        }
                        finally
                        {
                            _creating = false;
                        }
                    }
                    return _instance;
                }
            }

            /// <summary>
            /// The singleton as the given type. Asked for as an interface while it is being built
            /// (two singletons that take each other in their constructors), it gives a stand-in
            /// of that interface that hands each call on to the singleton once it is built.
            /// </summary>
            public object GetAs(Type type)
            {
                lock (_system._syncRoot)
                {
                    if (_creating && !_created && type.IsInterface)
                        return new PendingProxy(type, this).GetTransparentProxy();
                    return Get();
                }
            }
        }

        private class PendingProxy : RealProxy
        {
            private readonly Singleton _singleton;

            public PendingProxy(Type type, Singleton singleton)
                : base(type)
            {
                _singleton = singleton;
            }

            public override IMessage Invoke(IMessage message)
            {
                var call = (IMethodCallMessage) message;
                try
                {
                    object result = call.MethodBase.Invoke(_singleton.Get(), call.Args);
                    return new ReturnMessage(result, call.Args, call.ArgCount, call.LogicalCallContext, call);
                }
                catch (TargetInvocationException e)
                {
                    return new ReturnMessage(e.InnerException, call);
                }
            }
        }

        private class ServiceDefinition : IServiceDefinition
        {
            private readonly SystemDefinition _system;
            private readonly Func<Type, object> _getAs;
            private readonly Func<object> _listener;
            private readonly object _instance;

            /// <param name="getAs">gives the service for a type that Provides names</param>
            /// <param name="listener">gives the service as a listener; null when it can't listen</param>
            /// <param name="instance">the service when it is given as an instance, else null</param>
            public ServiceDefinition(SystemDefinition system, Func<Type, object> getAs, Func<object> listener, object instance)
            {
                _system = system;
                _getAs = getAs;
                _listener = listener;
                _instance = instance;
            }

            public IServiceDefinition Provides<T>()
            {
                _system.Register(typeof(T), () => _getAs(typeof(T)));
                return this;
            }

            public IServiceDefinition ListensTo<T>()
            {
                if (_listener == null)
                    throw new InvalidOperationException("Only an instance, singleton or factory can listen.");
                _system.AddListener(typeof(T), _instance, _listener);
                return this;
            }

            public IServiceDefinition LazyLoads()
            {
                return this;
            }
        }

        private class DecoratingContext : IDecoratingContext
        {
            private readonly SystemDefinition _system;
            private readonly Type _decoratedType;

            public DecoratingContext(SystemDefinition system, Type decoratedType)
            {
                _system = system;
                _decoratedType = decoratedType;
            }

            public void With<TDecorator>()
            {
                Func<object> decorated = _system.FindProvider(_decoratedType);
                if (decorated == null)
                    throw new InvalidOperationException(string.Format("Nothing in the system provides {0} to decorate.", _decoratedType));
                var decorator = new Singleton(_system, () => _system.Create(typeof(TDecorator), _decoratedType, decorated));
                _system.Register(_decoratedType, decorator.Get);
            }
        }
    }
}
