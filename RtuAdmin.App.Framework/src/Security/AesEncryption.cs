/*
 * Encrypts and decrypts strings with 256-bit AES under a key derived from a password through
 * Rfc2898DeriveBytes. Encrypt draws a fresh random 32-byte salt, derives 32 key bytes and then 16
 * IV bytes, and returns Base64 of the salt followed by the ciphertext. Decrypt splits that layout
 * apart and repeats the derivation in the same order. Null or empty text or key throws
 * RtuAdminSecurityException before any other work.
 */
namespace RtuAdmin.App.Framework.Security
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Security.Cryptography;
    using Exceptions;

    public class AesEncryption : IAesEncryption
    {
        private const int SaltSize = 32;

        public string Encrypt(string plainText, string key)
        {
            if (string.IsNullOrEmpty(plainText))
            {
                throw new RtuAdminSecurityException();
            }

            if (string.IsNullOrEmpty(key))
            {
                throw new RtuAdminSecurityException();
            }

            // The salt is random on each call, so encrypting the same text twice gives different
            // output.
            using (var deriveBytes = new Rfc2898DeriveBytes(key, SaltSize))
            {
                var saltBytes = deriveBytes.Salt;
                var keyBytes = deriveBytes.GetBytes(SaltSize);
                // Key bytes must be taken before IV bytes, because GetBytes continues one output
                // stream; Decrypt depends on this order.
                var ivBytes = deriveBytes.GetBytes(16);

                using (var cryptor = new AesManaged {KeySize = 256})
                {
                    using (var encryptor = cryptor.CreateEncryptor(keyBytes, ivBytes))
                    {
                        MemoryStream memoryStream = null;
                        CryptoStream cryptoStream = null;

                        return WriteMemoryStream(plainText, ref saltBytes, encryptor, ref memoryStream, ref cryptoStream);
                    }
                }
            }
        }

        public string Decrypt(string ciphertext, string key)
        {
            if (string.IsNullOrEmpty(ciphertext))
            {
                throw new RtuAdminSecurityException();
            }

            if (string.IsNullOrEmpty(key))
            {
                throw new RtuAdminSecurityException();
            }

            // Input that is not valid Base64 throws FormatException here.
            var bytes = Convert.FromBase64String(ciphertext);

            // The first 32 bytes are the salt that Encrypt wrote; the rest is the ciphertext.
            var salt = bytes.Take(SaltSize).ToArray();

            var cipherBytes = bytes.Skip(SaltSize).Take(bytes.Length - SaltSize).ToArray();

            using (var deriveBytes = new Rfc2898DeriveBytes(key, salt))
            {
                var keyBytes = deriveBytes.GetBytes(SaltSize);
                var ivBytes = deriveBytes.GetBytes(16);


                // With a wrong password or altered data, the padding check can fail with a
                // CryptographicException.
                return DecryptWithAes(cipherBytes, keyBytes, ivBytes);
            }
        }

        private string WriteMemoryStream(string plainText, ref byte[] saltBytes, ICryptoTransform encryptor,
                                         ref MemoryStream memoryStream, ref CryptoStream cryptoStream)
        {
            try
            {
                memoryStream = new MemoryStream();
                try
                {
                    cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write);
                    using (var writer = new StreamWriter(cryptoStream))
                    {
                        writer.Write(plainText);
                    }
                }
                finally
                {
                    if (cryptoStream != null)
                        cryptoStream.Dispose();
                }

                // Read only after the CryptoStream is disposed, which writes the final padded
                // block. Example: "hello" is 5 UTF-8 bytes padded to one 16-byte block; with the
                // 32-byte salt that makes 48 bytes, or 64 Base64 characters.
                var cipherTextBytes = memoryStream.ToArray();
                // saltBytes is passed by ref so that Resize can replace the array. The salt is
                // exactly SaltSize long, so the ciphertext lands directly after it.
                Array.Resize(ref saltBytes, saltBytes.Length + cipherTextBytes.Length);
                Array.Copy(cipherTextBytes, 0, saltBytes, SaltSize, cipherTextBytes.Length);

                return Convert.ToBase64String(saltBytes);
            }
            finally
            {
                if (memoryStream != null)
                    memoryStream.Dispose();
            }
        }

        private static string DecryptWithAes(byte[] ciphertextBytes, byte[] keyBytes, byte[] ivBytes)
        {
            using (var cryptor = new AesManaged())
            {
                using (var bytesDecryptor = cryptor.CreateDecryptor(keyBytes, ivBytes))
                {
                    MemoryStream memoryStream = null;
                    try
                    {
                        memoryStream = new MemoryStream(ciphertextBytes);

                        var cryptoStream = new CryptoStream(memoryStream, bytesDecryptor, CryptoStreamMode.Read);

                        var reader = new StreamReader(cryptoStream);
                        return reader.ReadToEnd();
                    }
                    finally
                    {
                        if (memoryStream != null)
                            memoryStream.Dispose();
                    }
                }
            }
        }
    }
}
