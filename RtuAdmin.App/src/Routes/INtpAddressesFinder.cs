/*
 * Looks up the NtpAddresses for a processor given its integer id.
 */
namespace RtuAdmin.App.Routes
{
    public interface INtpAddressesFinder
    {
        NtpAddresses Find(int processorId);
    }
}
