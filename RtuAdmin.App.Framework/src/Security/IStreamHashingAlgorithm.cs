/*
 * Hashes a stream to a string and checks a stream against a given hash string.
 */
using System.IO;

namespace RtuAdmin.App.Framework.Security
{
    public interface IStreamHashingAlgorithm
    {
        string GetHash(Stream stream);
        bool IsAMatch(Stream stream, string hashCode);
    }
}
