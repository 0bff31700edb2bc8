namespace RtuAdmin.Framework.Protocols.SSH
{
    public interface ISshNetSessionManager
    {
        /// <summary>
        ///     Session determined to be secure (has TLS 1.2 cipher).
        /// </summary>
        bool IsSecured();

        /// <summary>
        ///     Command command to ensure the SSH session has TLS 1.2 ciphers.
        /// </summary>
        string GetCommandToSecure();

        /// <summary>
        ///     Command command to ensure the SSH session has TLS 1.2 ciphers.
        /// </summary>
        string GetCommandToSecureOrNoop();

        /// <summary>
        ///     Changes the session to one most likely to be used.
        ///     The most likely session will be secured if supported.
        /// </summary>
        void SetSessionToMostLikely();

        /// <summary>
        /// The session currently chosen; it may change after SetSessionToMostLikely or
        /// SetSessionToUnsecured.
        /// </summary>
        ISshNetSessionWrapper Session { get; }

        /// <summary>
        ///     Change the session to an unsecured session. E.g. before host key update.
        /// </summary>
        void SetSessionToUnsecured();
    }
}
