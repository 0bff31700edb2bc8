namespace RtuAdmin.App.Framework.ModelLayer
{
    /// <summary>
    /// A port's configuration: the protocols selected on it.
    /// </summary>
    public interface IPortConfig
    {
        /// <summary>
        /// The selected protocols as comma-separated protocol type numbers.
        /// </summary>
        string Protocols { get; set; }

        void AddSelectedProtocol(RtuProtocolType protocol);

        void EnableKingfisher();
    }
}
