/*
 * Has three distinct values; Allowed and PermissionGranted are aliases holding Granted's value.
 */
namespace RtuAdmin.App.Framework.Workflows.Activities
{
    public enum PermissionOutcome
    {
        Unknown,
        Granted,
        Denied,
        Allowed = Granted,
        PermissionGranted = Granted
    }
}
