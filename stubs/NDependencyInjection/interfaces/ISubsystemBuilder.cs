// Stand-in for the NDependencyInjection library (not served by any package registry): written
// from the calls the program makes.
namespace NDependencyInjection.interfaces
{
    /// <summary>
    /// Registers a group of services in the system it is given.
    /// </summary>
    public interface ISubsystemBuilder
    {
        void Build(ISystemDefinition system);
    }
}
