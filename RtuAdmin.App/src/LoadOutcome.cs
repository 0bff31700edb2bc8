/*
 * Load results with implicit values from Unknown=0 to Succeeded=4, so a default-initialized value
 * reads as Unknown.
 */
namespace RtuAdmin.App
{
    public enum LoadOutcome
    {
        Unknown,
        Failed,
        FileIntegrityFailure,
        Cancelled,
        Succeeded
    }
}
