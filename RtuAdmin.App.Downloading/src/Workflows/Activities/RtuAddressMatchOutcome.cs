/*
 * Results of an RTU address match check; Unknown is the zero default.
 */
namespace RtuAdmin.App.Downloading.Workflows.Activities
{
    public enum RtuAddressMatchOutcome
    {
        Unknown,
        Matches,
        Different
    }
}
