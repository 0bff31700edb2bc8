// Stand-in for the NDependencyInjection library (not served by any package registry): written
// from the calls the program makes.
namespace NDependencyInjection.interfaces
{
    public interface IDecoratingContext
    {
        /// <summary>The decorator, built once by constructor injection.</summary>
        void With<TDecorator>();
    }
}
