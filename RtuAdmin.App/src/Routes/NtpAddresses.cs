namespace RtuAdmin.App.Routes
{
    /// <summary>
    /// Plain holder pairing an NTP address with its target; both start null.
    /// </summary>
    public class NtpAddresses
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="NtpAddresses" /> class.
        /// </summary>
        public NtpAddresses()
        {
        }

        public string Address;
        public string Target;
    }
}
