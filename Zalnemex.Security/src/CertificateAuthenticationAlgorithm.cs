/*
 * Signs and verifies SHA-1 digests of text with RSA, using a certificate from the current user's
 * personal store located by its subject. GetSignature needs the certificate's private key, while
 * VerifySignature uses only its public key. Both look the certificate up again on every call.
 */
using System;
using System.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace Zalnemex.Security
{
    public class CertificateAuthenticationAlgorithm
    {
        const string HashAlgorithmName = "SHA1";

        private readonly string _certSubject = string.Empty;

        public CertificateAuthenticationAlgorithm()
        {
            _certSubject = "CN=Fabrikam Licensing Authority";
        }

        public string GetSignature(string text)
        {
            // The cast throws InvalidCastException for other RSA key types; a certificate without
            // a private key yields null here, which is reported and turned into a
            // SecurityException.
            var key = (RSACryptoServiceProvider) GetCertificate(_certSubject).PrivateKey;
            if (key == null)
            {
                Console.Error.WriteLine("ERROR: The certificate does not provde a private key.");
                throw new SecurityException("The certificate does not provide a private key.");
            }

            var dataHash = GetDataHash(text);
            // SignHash signs the precomputed digest, so the OID must name the same algorithm that
            // GetDataHash uses, or verification fails.
            var signature = key.SignHash(dataHash, CryptoConfig.MapNameToOID(HashAlgorithmName));
            var signatureText = Convert.ToBase64String(signature);
            return signatureText;
        }

        public bool VerifySignature(string text, string signatureText)
        {
            var key = (RSACryptoServiceProvider) GetCertificate(_certSubject).PublicKey.Key;
            var dataHash = GetDataHash(text);
            var signatureBytes = Convert.FromBase64String(signatureText);
            return key.VerifyHash(dataHash, 
                CryptoConfig.MapNameToOID(HashAlgorithmName), 
                signatureBytes);
        }

        /// <summary>
        /// Returns the first certificate whose Subject contains the given text anywhere, writes
        /// each subject it examines to standard output, and throws when none matches.
        /// </summary>
        private X509Certificate2 GetCertificate(string certSubject)
        {
            var store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
            store.Open(OpenFlags.ReadOnly);
            Console.WriteLine("Looking for: {0}", certSubject);
            foreach (var cert in store.Certificates)
            {
                Console.WriteLine("Cert: {0}", cert.Subject);
                if (cert.Subject.Contains(certSubject))
                    return cert;
            }
            throw new Exception("No valid cert was found");
        }

        private static byte[] GetDataHash(string text)
        {
            var sha1 = new SHA1Managed();
            var dataHash = sha1.ComputeHash(Encoding.UTF8.GetBytes(text));
            return dataHash;
        }
    }
}
