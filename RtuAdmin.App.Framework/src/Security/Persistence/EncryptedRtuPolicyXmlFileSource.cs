namespace RtuAdmin.App.Framework.Security.Persistence
{
    using Files;
    using global::Zalnemex.Utilities.Logging;

    /// <summary>
    /// The policy file read from or written to an RTU, held as cipher text in a file object. It is
    /// encrypted like the project's policy file, so a policy moves between them unchanged.
    /// </summary>
    public class EncryptedRtuPolicyXmlFileSource : EncryptedXmlDocumentBase
    {
        private readonly IFile _cipherFile;

        public EncryptedRtuPolicyXmlFileSource(IFile cipherFile, ILogger logger)
            : base("RtuAdmin.App.Framework.Security.SecurityPolicySchema.xsd", new AesEncryption(), "ENCRYPTION_KEY_PLACEHOLDER", logger)
        {
            _cipherFile = cipherFile;
        }

        public override bool Exists
        {
            get { return _cipherFile.Length > 0; }
        }

        protected override string GetCipherText()
        {
            return _cipherFile.ReadAllText();
        }

        protected override void WriteCipherText(string contents)
        {
            _cipherFile.Write(contents);
        }
    }
}
