using System;
using System.IO;
using System.Security.Cryptography;

namespace RtuAdmin.App.Framework.Security
{
    /// <summary>
    /// Signs file contents with their MD5 digest in Base64, the form of the manifest's locked
    /// sentinel.
    /// </summary>
    public class Md5StreamHashingAlgorithm : IStreamHashingAlgorithm
    {
        public string GetHash(Stream stream)
        {
            using (var md5 = MD5.Create())
            {
                return Convert.ToBase64String(md5.ComputeHash(stream));
            }
        }

        public bool IsAMatch(Stream stream, string hashCode)
        {
            return GetHash(stream).Equals(hashCode, StringComparison.InvariantCulture);
        }
    }
}
