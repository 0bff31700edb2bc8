/*
 * Produces a salted SHA-512 fingerprint of a file's bytes plus extra data, returned as Base64 hash
 * text followed by the salt itself so that IsValid can recompute it. Output is 88 hash characters
 * plus the salt, and a generated salt is 16 random bytes in Base64, which is 24 characters.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Zalnemex.Security
{
    public class FileHashingAlgorithm
    {
        private const string Entropy = "z40p7sy5ASE=";
        private const int SaltLength = 16;

        public bool IsValid(FileInfo manifestFile, byte[] extraContent, string hash)
        {
            // The 64-byte SHA-512 hash encodes to 88 Base64 characters ending in "==", so
            // everything after the first "==" is taken as the salt; without "==", IndexOf gives -1
            // and the salt starts at index 1.
            var start = hash.IndexOf("==") + 2;
            var salt = hash.Substring(start);
            var actual = GetHash(manifestFile, extraContent, () => salt);
            var matches = actual.Equals(hash, StringComparison.InvariantCulture);
            return matches;
        }

        public string GetHash(FileInfo manifestFile, byte[] extraContent, Func<string> getSalt)
        {
            using (var reader = manifestFile.OpenRead())
            {
                var buffer = new byte[reader.Length];
                var actual = reader.Read(buffer, 0, buffer.Length);
                reader.Close();
                // A file that is empty, or not fully read in one call, yields an empty string
                // instead of a hash; the salt is requested only after this check passes.
                if (actual <= 0 || actual != buffer.Length)
                    return "";

                var combined = new List<byte>(buffer);
                combined.AddRange(extraContent);
                return GetHash(combined.ToArray(), getSalt());
            }

        }

        public string GetHash(FileInfo manifestFile, byte[] extraContent)
        {
            return GetHash(manifestFile, extraContent, GenerateSalt);
        }

        private static string GenerateSalt()
        {
            var buffer = new Byte[SaltLength];
            var prng = new RNGCryptoServiceProvider();
            prng.GetBytes(buffer);
            return Convert.ToBase64String(buffer);
        }

        private string GetHash(IEnumerable<byte> content, string salt)
        {
            // The salt is appended as text behind the constant rather than as decoded bytes, so
            // IsValid can reuse the string cut from the stored hash directly.
            var salty = Encoding.UTF8.GetBytes(Entropy + salt);

            var combined = new List<byte>(content);
            combined.AddRange(salty);

            var sha = new SHA512Managed();
            var hash = sha.ComputeHash(combined.ToArray());
            var hashText = Convert.ToBase64String(hash);
            return string.Format("{0}{1}", hashText, salt);
        }
    }
}
