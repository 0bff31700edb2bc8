/*
 * Keeps an encrypted policy document as a file in the policy store folder, named after the merged
 * policy's Id. Each path lookup first trims the folder to its 200 newest files. If the file is
 * missing, the lookup creates it and writes the merge strategy's current document into it. A
 * decryption failure deletes the file so that the next read recreates it from that document. The
 * key given to the base class is formatted with the current user name.
 */
namespace RtuAdmin.App.Framework.Security.Persistence
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Security.Cryptography;
    using Policy;
    using global::Zalnemex.Utilities.Logging;
    using Utilities;

    public class PolicyInLocalStorePersistence : EncryptedXmlDocumentBase
    {
        private const int MaxNumberOfPoliciesInStore = 200;
        private readonly ILogger _logger;
        private readonly PolicyMergeStrategy _policyMergeStrategy;

        public PolicyInLocalStorePersistence(PolicyMergeStrategy policyMergeStrategy, IAesEncryption encryptionService, ILogger logger)
            : base("RtuAdmin.App.Framework.Security.SecurityPolicySchema.xsd", encryptionService, string.Format("POLICY_STORE_KEY_PLACEHOLDER_{0}", Environment.UserName), logger)
        {
            _policyMergeStrategy = policyMergeStrategy;
            _logger = logger.GetChild("PolicyStore");
        }

        private DirectoryInfo PolicyStoreFolder
        {
            get { return new ApplicationFolders().PolicyStore; }
        }

        public override bool Exists
        {
            get { return File.Exists(GetFilePath()); }
        }

        protected override void WriteCipherText(string contents)
        {
            File.WriteAllText(GetFilePath(), contents);
        }

        private string GetFilePath()
        {
            // Example: with 203 files, the three oldest by creation time are deleted. A file
            // created below can then bring the count to 201 until the next lookup.
            CleanupOldPolicies();

            string path = Path.Combine(PolicyStoreFolder.FullName, _policyMergeStrategy.Policy.Id);
            if (!File.Exists(path))
            {
                // The empty file exists before Write runs. Any GetFilePath call reached during the
                // write, such as one from WriteCipherText, finds the file and does not write the
                // document again.
                File.WriteAllText(path, "");
                Write(_policyMergeStrategy.Document);
            }
            return path;
        }

        protected override string GetCipherText()
        {
            return File.ReadAllText(GetFilePath());
        }

        protected override string Decrypt(string ciphertext)
        {
            try
            {
                return base.Decrypt(ciphertext);
            }
            catch (CryptographicException)
            {
                // After the delete, GetFilePath recreates the file from the merge strategy's
                // document before it is read again. A second failure propagates to the caller.
                File.Delete(GetFilePath());
                return base.Decrypt(GetCipherText());
            }
        }

        private void CleanupOldPolicies()
        {
            var files = PolicyStoreFolder.EnumerateFiles().OrderBy(x => x.CreationTimeUtc).ToList();
            while (files.Count > MaxNumberOfPoliciesInStore)
            {
                _logger.Debug("{0} policies in the policy store. Removing oldest.", files.Count);
                var file = files.First();
                files.Remove(file);
                file.Delete();
            }
        }
    }
}
