namespace RtuAdmin.App.Framework.Security.Persistence
{
    using System;
    using System.IO;
    using System.Xml;
    using System.Xml.Linq;
    using System.Xml.Schema;
    using Exceptions;
    using global::Zalnemex.Utilities.Logging;

    /// <summary>
    /// An XML document kept as AES cipher text. Subclasses say where the cipher text lives; this
    /// class encrypts, decrypts and checks the document against the schema embedded under the
    /// given resource name.
    /// </summary>
    public abstract class EncryptedXmlDocumentBase : IXDocument
    {
        private readonly IAesEncryption _encryptionService;
        private readonly string _key;
        private readonly ILogger _logger;
        private readonly string _schemaResourceName;

        protected EncryptedXmlDocumentBase(string schemaXsd, IAesEncryption encryptionService, string key, ILogger logger)
        {
            _schemaResourceName = schemaXsd;
            _encryptionService = encryptionService;
            _key = key;
            _logger = logger;
        }

        public abstract bool Exists { get; }

        protected abstract string GetCipherText();

        protected abstract void WriteCipherText(string contents);

        protected virtual string Decrypt(string ciphertext)
        {
            return _encryptionService.Decrypt(ciphertext, _key);
        }

        public XDocument Read()
        {
            var document = XDocument.Parse(Decrypt(GetCipherText()));
            Validate(document);
            return document;
        }

        public XDocument Write(XDocument document)
        {
            Validate(document);
            WriteCipherText(_encryptionService.Encrypt(document.ToString(SaveOptions.DisableFormatting), _key));
            return document;
        }

        /// <summary>
        /// True if the document can be decrypted, parsed and passes the schema check.
        /// </summary>
        public bool IsValid()
        {
            try
            {
                Read();
                return true;
            }
            catch (Exception e)
            {
                _logger.WarnException("Policy document is not valid.", e);
                return false;
            }
        }

        private void Validate(XDocument document)
        {
            var schemas = LoadSchemas();
            if (schemas == null)
            {
                return;
            }

            document.Validate(schemas, (sender, args) =>
            {
                _logger.Warn("Policy document fails the schema check: {0}", args.Message);
                throw new RtuAdminSecurityException(args.Message);
            });
        }

        /// <summary>
        /// The schema is an embedded resource of this assembly; when it is not embedded no check is
        /// made.
        /// </summary>
        private XmlSchemaSet LoadSchemas()
        {
            if (string.IsNullOrEmpty(_schemaResourceName))
            {
                return null;
            }

            using (Stream stream = GetType().Assembly.GetManifestResourceStream(_schemaResourceName) ??
                                   typeof(EncryptedXmlDocumentBase).Assembly.GetManifestResourceStream(_schemaResourceName))
            {
                if (stream == null)
                {
                    return null;
                }

                var schemas = new XmlSchemaSet();
                using (var reader = XmlReader.Create(stream))
                {
                    schemas.Add(null, reader);
                }
                return schemas;
            }
        }
    }
}
