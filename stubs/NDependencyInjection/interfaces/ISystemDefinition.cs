// Stand-in for the NDependencyInjection library (not served by any package registry): written
// from the calls the program makes.
namespace NDependencyInjection.interfaces
{
    /// <summary>
    /// A container of services. Each registration is exposed under the types named by
    /// Provides; Get looks in this system and then in the systems it was built in.
    /// </summary>
    public interface ISystemDefinition
    {
        /// <summary>The given object.</summary>
        IServiceDefinition HasInstance<T>(T instance);

        /// <summary>
        /// One T, built by constructor injection the first time it is asked for. Singletons that
        /// take each other through interfaces are both built: the one asked for again while it is
        /// being built is given as a stand-in of that interface.
        /// </summary>
        IServiceDefinition HasSingleton<T>();

        /// <summary>A new T, built by constructor injection, each time it is asked for.</summary>
        IServiceDefinition HasFactory<T>();

        /// <summary>
        /// A child system, built at once by the builder. The child sees everything in this
        /// system; this system sees only what Provides names, taken from the child.
        /// </summary>
        IServiceDefinition HasSubsystem(ISubsystemBuilder subsystemBuilder);

        /// <summary>
        /// One child system per builder; Provides&lt;E[]&gt; gives the E of each child, in builder
        /// order.
        /// </summary>
        IServiceDefinition HasCollection(params ISubsystemBuilder[] subsystemBuilders);

        /// <summary>
        /// Wraps the service now provided as T: afterwards T is provided by the decorator, which
        /// gets the former service for its constructor parameter of type T.
        /// </summary>
        IDecoratingContext Decorate<T>();

        /// <summary>
        /// Provides T as an object that hands each call on to every listener of T, and
        /// IBroadcaster&lt;T&gt; to manage those listeners.
        /// </summary>
        void Broadcasts<T>();

        T Get<T>();
    }
}
