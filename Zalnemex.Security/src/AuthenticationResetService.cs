/*
 * Builds and checks reset keys tied to a machine. GetChallengeKey writes a header with the user,
 * the MAC address, the day and the assembly version, then adds a salted hash of the project
 * manifest combined with that header. SignToken appends a certificate signature to that text.
 * IsValid takes the signed result and re-checks the environment, the manifest hash and the
 * signature in that order. Each validator parses the key with a regex, so all three depend on the
 * exact line layout that GetChallengeKey and SignToken produce. The clock is fixed in the
 * constructor, so the key's date and the expiry check both use the same injected instant.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;

namespace Zalnemex.Security
{
    public class AuthenticationResetService
    {
        private readonly DateTime _utcNow;
        /// <summary>
        /// Keys expire after this span, counted from the day stamped in them (see
        /// ValidateEnvironment).
        /// </summary>
        private readonly TimeSpan _timeLimit = TimeSpan.FromDays(3);

        public AuthenticationResetService(DateTime utcNow)
        {
            _utcNow = utcNow;
        }

        public string ManifestFilename
        {
            get { return "Project.1.manifest"; }
        }

        public string GetChallengeKey(FileInfo manifestFile)
        {
            var macAddress = GetMacAddress();
            var user = GerUserName();
            var date = string.Format("{0:yyyyMMdd}", _utcNow);
            // Index [0] assumes the assembly carries an AssemblyInformationalVersionAttribute; if
            // it does not, the empty array indexing throws.
            var versionAttribute = GetType()
                .Assembly
                .GetCustomAttributes(typeof (AssemblyInformationalVersionAttribute), false)[0]
                as AssemblyInformationalVersionAttribute;
            var version = versionAttribute.InformationalVersion;
            // The header, including the dash line and the space after the date, is hashed together
            // with the manifest, so ValidateManifest must recover exactly these characters from
            // the key to recompute the hash.
            var header = 
                string.Format("---------------------------\r\n| {0}\r\n| {1}\r\n| {2} \r\n| {3}", user, macAddress, date, version);
            var content = string.Format(
                "{0}\r\n| {1}\r\n---------------------------", 
                header,
                new FileHashingAlgorithm().GetHash(manifestFile, Encoding.UTF8.GetBytes(header)));
            return content;
        }

        private static string GerUserName()
        {
            var domain = Environment.UserDomainName;
            var machine = Environment.UserName;
            var user = string.Format("{0}/{1}", domain, machine);
            return user;
        }

        private static string GetMacAddress()
        {
            // First() throws when there are no interfaces; otherwise the key is bound to whichever
            // interface the OS lists first, written as hex digits without separators.
            var physicalAddress = NetworkInterface.GetAllNetworkInterfaces().First().GetPhysicalAddress();
            var macAddress = physicalAddress.ToString();
            return macAddress;
        }

        public string SignToken(string challengeKey)
        {
            var algorithm = new CertificateAuthenticationAlgorithm();
            var signature = algorithm.GetSignature(challengeKey);
            return string.Format(
                "{0}\r\n| {1}\r\n---------------------------", 
                challengeKey,
                signature);
        }

        public bool IsValid(string resetKey, string projectPath)
        {
            // && stops at the first failing check, so the manifest file and the certificate store
            // are read only after the environment matches.
            return ValidateEnvironment(resetKey) &&
                   ValidateManifest(resetKey, projectPath) &&
                   ValidateSignature(resetKey);
        }

        public bool ValidateManifest(string resetKey, string projectPath)
        {
            var manifestFile = new FileInfo(Path.Combine(projectPath, ManifestFilename));

            var pattern =
               "(?<header>.*)..\r\n" +
               "                \\| (?<challenge>.*)..\r\n" +
               "                ---------------------------..\r\n" +
               "                \\| (?<signature>.*)..\r\n" +
               "                ---------------------------";
            // IgnorePatternWhitespace drops the literal spaces and CR LF in the pattern, so each
            // ".." consumes the key's own CR LF pair; Singleline lets the greedy header span
            // lines, so it backs off only as far as the line before the hash.
            var r = new Regex(pattern, 
                RegexOptions.Singleline | RegexOptions.IgnorePatternWhitespace);
            var matches = r.Matches(resetKey);
            if (matches.Count == 0)
                return false;

            var match = matches[0];
            // On a well-formed key Trim changes nothing, because the header starts and ends with
            // non-space text, so these bytes equal those hashed in GetChallengeKey.
            var header = match.Groups["header"].Value.Trim();
            var challenge = match.Groups["challenge"].Value.Trim();

            var actual = new FileHashingAlgorithm().IsValid(manifestFile, Encoding.UTF8.GetBytes(header), challenge);
            return actual;
        }

        private bool AreEqual(Match match, string groupName, string expected)
        {
            return expected.Equals(match.Groups[groupName].Value.Trim(), StringComparison.InvariantCulture);
        }

        public bool ValidateEnvironment(string resetKey)
        {
            var macAddress = GetMacAddress();
            var user = GerUserName();

            var pattern =
              "---------------------------..\r\n" +
              "                \\| (?<user>.*)..\r\n" +
              "                \\| (?<macaddress>.*)..\r\n" +
              "                \\| (?<date>.*)..\r\n" +
              "                \\| (?<version>.*)..\r\n" +
              "                \\| (?<challenge>.*)..\r\n" +
              "                ---------------------------..\r\n" +
              "                \\| (?<signature>.*)..\r\n" +
              "                ---------------------------";
            var r = new Regex(pattern,
                RegexOptions.Singleline | RegexOptions.IgnorePatternWhitespace);
            var matches = r.Matches(resetKey);
            if (matches.Count == 0)
                return false;

            var match = matches[0];
            var date = match.Groups["date"].Value.Trim();
            // ParseExact throws FormatException, rather than returning false, when the date line
            // is not in yyyyMMdd form.
            var timestamp = DateTime.ParseExact(date, "yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture);
            // A key stamped on day D is accepted up to and including D+3 and rejected from D+4,
            // because only a strictly later date fails.
            if (_utcNow.Date > timestamp.Add(_timeLimit))
                return false;

            // Both values are recomputed in the current process, so a key passes only for the same
            // domain/user and the same first network interface that generated it.
            var usersMatch = AreEqual(match, "user", user);
            var macAddressMatch = AreEqual(match, "macaddress", macAddress);

            return usersMatch && macAddressMatch;

        }

        public bool ValidateSignature(string resetKey)
        { 
            // The greedy header takes everything before the last signature line, which is the
            // whole challenge key SignToken signed, so the signature is checked over that exact
            // text.
            var pattern =
             "(?<header>.*)..\r\n" +
             "                \\| (?<signature>.*)..\r\n" +
             "                ---------------------------";
            var r = new Regex(pattern,
                RegexOptions.Singleline | RegexOptions.IgnorePatternWhitespace);
            var matches = r.Matches(resetKey);
            if (matches.Count == 0)
                return false;

            var match = matches[0];
            var header = match.Groups["header"].Value.Trim();
            var signature = match.Groups["signature"].Value.Trim();

            var algorithm = new CertificateAuthenticationAlgorithm();
            // A malformed signature line makes the Base64 decoding inside VerifySignature throw
            // instead of returning false.
            if (!algorithm.VerifySignature(header, signature))
                return false;

            return true;
        }
    }
}
