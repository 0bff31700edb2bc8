namespace RtuAdmin.App.Framework
{
    /// <summary>
    /// Null connection settings that start with fixed defaults. The setters only keep the values in
    /// memory.
    /// </summary>
    public class NullConnectionSettings : IConnectionSettings
    {
        public NullConnectionSettings()
        {
            PreviousRtuComPort = "COM1";
            PreviousRtuComSpeed = 19200;
            PreviousRtuIpAddress = "192.168.0.1";
        }

        public string PreviousRtuIpAddress { get; set; }

        public string PreviousRtuComPort { get; set; }

        public int PreviousRtuComSpeed { get; set; }
    }
}
