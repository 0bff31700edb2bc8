/*
 * Enum with the single member NoValue, which is also its default.
 */
namespace IxvoRio.NWorkflow
{
    internal enum VoidType
    {
        NoValue
    }
}
