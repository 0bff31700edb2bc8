/*
 * Result of a scoped action; Unknown comes first, so it is the default value.
 */
namespace IxvoRio.NWorkflow.Scopes
{
    public enum Result
    {
        Unknown,

        Completed,
        Failed,
        Timeout
    }
}
