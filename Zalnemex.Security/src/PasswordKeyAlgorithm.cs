/*
 * Derives PBKDF2 keys from passwords with HMAC-SHA1 and 2000 rounds, and stores each as
 * "$id$rounds=2000$salt$hash". IsAMatch re-derives the key with the stored salt and compares the
 * whole string.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace Zalnemex.Security
{
    public class PasswordKeyAlgorithm : IHashingAlgorithm
    {
        private const int SaltLength = 16;
        private const int NumberOfRounds = 2000;
        private const string AlgorithmId = "x-pbkdf2-hmacsha1";
        private const int KeyLength = 16;

        public string GetKey(string password)
        {
            return GetKey(password, GenerateSalt());
        }

        /// <summary>
        /// The salt text is used as UTF-8 bytes, not decoded from Base64. The 16-byte key encodes
        /// to 24 Base64 characters, which become 22 once the "=" padding is removed.
        /// </summary>
        private static string GetKey(string password, string salt)
        {
            var key = new Rfc2898DeriveBytes(Encoding.UTF8.GetBytes(password), Encoding.UTF8.GetBytes(salt), NumberOfRounds);
            var bytes = key.GetBytes(KeyLength);
            var base64 = Convert.ToBase64String(bytes);
            var hashText = base64.Replace("=", "");

            var passwordKey = string.Format("${0}$rounds={1}${2}${3}", AlgorithmId, NumberOfRounds, salt, hashText);
            return passwordKey;
        }

        public bool IsAMatch(string password, string passwordKey)
        {
            // A well-formed key splits into five parts because it starts with "$": an empty first
            // part, then the id, the rounds field, the salt and the hash.
            var parts = passwordKey.Split('$');
            if (parts.Length != 5)
                return false;
            if (!AlgorithmId.Equals(AlgorithmId))
                return false;
            var salt = parts[3];
            var otherKey = GetKey(password, salt);
            // The full string is compared, so a stored key with another id or round count never
            // matches, even with the right password.
            return passwordKey.Equals(otherKey);
        }

        private static string GenerateSalt()
        {
            var rng = new RNGCryptoServiceProvider();
            var numArray = new byte[SaltLength];
            rng.GetBytes(numArray);
            // 16 random bytes give 24 Base64 characters, and stripping "==" leaves 22; Base64
            // output contains no "$", so the split in IsAMatch stays intact.
            return Convert.ToBase64String(numArray).Replace("=", "");
        }
    }
}
