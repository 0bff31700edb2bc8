namespace Zalnemex.Utilities.Colours
{
    // The program imports this namespace but uses none of its types.
    internal static class NamespaceDoc
    {
    }
}
