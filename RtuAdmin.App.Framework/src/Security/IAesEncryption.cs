/*
 * AES encryption and decryption of strings, with the key passed as a string on each call.
 */
namespace RtuAdmin.App.Framework.Security
{
    public interface IAesEncryption
    {
        string Decrypt(string ciphertext, string key);
        string Encrypt(string plainText, string key);
    }
}
