namespace RtuAdmin.App.Protocols
{
    /// <summary>
    /// Where a variable's value comes from. The category numbers are the protocol numbers the RTU
    /// configuration files use ("protocol[n]."), the same codes as RtuProtocolType.
    /// </summary>
    public static class DataSource
    {
        public enum ProtocolCategory
        {
            Kingfisher = 1,
            Dnp3Master = 9
        }
    }
}
