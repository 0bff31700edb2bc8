using System;
using System.IO;
using System.Security.Cryptography;

namespace RtuAdmin.App.Framework.Files
{
    /// <summary>
    /// MD5 digests of file contents as lowercase hex text.
    /// </summary>
    public static class MD5Hash
    {
        public static string FromStream(Stream stream)
        {
            using (var md5 = MD5.Create())
            {
                return BitConverter.ToString(md5.ComputeHash(stream)).Replace("-", string.Empty).ToLowerInvariant();
            }
        }

        public static string FromFile(string path)
        {
            using (var stream = File.OpenRead(path))
            {
                return FromStream(stream);
            }
        }

        public static string FromBytes(byte[] data)
        {
            using (var stream = new MemoryStream(data))
            {
                return FromStream(stream);
            }
        }
    }
}
