// Stand-in for the NDependencyInjection library (not served by any package registry). The
// program imports this namespace but uses none of its types.
namespace NDependencyInjection.Attributes
{
    internal static class NamespaceDoc
    {
    }
}
