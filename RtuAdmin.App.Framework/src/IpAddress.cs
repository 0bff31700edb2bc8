namespace RtuAdmin.App.Framework
{
    /// <summary>
    /// An IP address as text, usable wherever its text is.
    /// </summary>
    public class IpAddress
    {
        private readonly string _address;

        public IpAddress(string address)
        {
            _address = address;
        }

        public static implicit operator string(IpAddress ipAddress)
        {
            return ipAddress == null ? null : ipAddress._address;
        }

        public override string ToString()
        {
            return _address;
        }
    }
}
