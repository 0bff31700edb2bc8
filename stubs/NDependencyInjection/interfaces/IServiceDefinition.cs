// Stand-in for the NDependencyInjection library (not served by any package registry): written
// from the calls the program makes.
namespace NDependencyInjection.interfaces
{
    /// <summary>
    /// A registration in a system.
    /// </summary>
    public interface IServiceDefinition
    {
        /// <summary>Exposes the service under the type T.</summary>
        IServiceDefinition Provides<T>();

        /// <summary>Adds the service to the listeners of the broadcaster of T.</summary>
        IServiceDefinition ListensTo<T>();

        /// <summary>Services are always built when first asked for.</summary>
        IServiceDefinition LazyLoads();
    }
}
