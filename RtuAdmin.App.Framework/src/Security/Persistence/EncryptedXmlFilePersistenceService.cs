/*
 * Keeps encrypted XML text in a single file on disk, with the schema, encryption service and
 * logger passed to the base class. The overrides here give that base class file-backed reading,
 * writing and an existence check. The file location is FolderPath combined with the file name,
 * recomputed on each access.
 */
using System.IO;
using Zalnemex.Utilities.Logging;


namespace RtuAdmin.App.Framework.Security.Persistence
{
    /// <summary>
    /// Reads an AES encrypted XML file.
    /// </summary>
    public class EncryptedXmlFilePersistenceService : EncryptedXmlDocumentBase
    {
        private readonly string _filePath;
        private readonly ILogger _logger;
        private string _folderPath;


        /// <summary>
        /// Constructor.
        /// </summary>
        public EncryptedXmlFilePersistenceService(string folderPath, string filePath, string schemaXsd, IAesEncryption encryptionService, ILogger logger)
            : base(schemaXsd, encryptionService, "ENCRYPTION_KEY_PLACEHOLDER", logger)
        {
            FolderPath = folderPath;
            _filePath = filePath;
            _logger = logger;
        }


        public string FolderPath
        {
            get { return _folderPath; }
            // If the value names an existing file, its directory is stored instead, so an existing
            // data/policy.xml becomes data.
            set { _folderPath = File.Exists(value) ? Path.GetDirectoryName(value) : value; }
        }

        public override bool Exists => File.Exists(GetFilePath());

        protected override void WriteCipherText(string contents)
        {
            // Creates the file or replaces its whole contents.
            File.WriteAllText(GetFilePath(), contents);
        }

        private string GetFilePath()
        {
            return Path.Combine(_folderPath, _filePath);
        }

        protected override string GetCipherText()
        {
            // Reading a file that does not exist throws, so Exists can be checked first.
            return File.ReadAllText(GetFilePath());
        }
    }
}
