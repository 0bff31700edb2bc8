/*
 * Wraps an IHashingAlgorithm with two fixed passwords: a default one and a marker content whose
 * key stands for an unset password. All hashing is delegated, so the key format and salting come
 * from the injected algorithm.
 */
namespace Zalnemex.Security
{
    public class UserPasswordKeyAlgorithm : IUserPasswordKeyAlgorithm
    {
        /// <summary>
        /// The marker content is hashed to represent an unset password; test keys for it through
        /// IsNull, not by comparing against a GetNullHash result.
        /// </summary>
        private const string Null = " #h7lkH^\\-_wjp> ";
        private const string DefaultPassword = "Password";
        private readonly IHashingAlgorithm _hashingAlgorithm;

        public UserPasswordKeyAlgorithm(IHashingAlgorithm hashingAlgorithm)
        {
            _hashingAlgorithm = hashingAlgorithm;
        }

        public string GetDefaultHash()
        {
            return GetKey(DefaultPassword);
        }

        /// <summary>
        /// With a salting algorithm such as PasswordKeyAlgorithm, each call returns a different
        /// string, so two null hashes are not string-equal; IsNull re-derives the key instead.
        /// </summary>
        public string GetNullHash()
        {
            return GetKey(Null);
        }

        public bool IsNull(string passwordKey)
        { 
            return IsAMatch(Null, passwordKey);
        }

        public string GetKey(string content)
        {
            return _hashingAlgorithm.GetKey(content);
        }

        public bool IsAMatch(string content, string passwordKey)
        {
            return _hashingAlgorithm.IsAMatch(content, passwordKey);
        }
    }

    public interface IHashingAlgorithm
    {
        string GetKey(string content);
        bool IsAMatch(string content, string passwordKey);
    }


    public interface IUserPasswordKeyAlgorithm : IHashingAlgorithm
    {
        string GetNullHash();
        bool IsNull(string hashCode);
        string GetDefaultHash();
    }

}
