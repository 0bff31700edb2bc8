/*
 * Holds the current SSH session for a device and decides which credentials open it. A secured
 * project logs in with a username and password derived from the security policy id. Otherwise, or
 * as a fallback, the device information's own username and password are used. Session must be set
 * before the secure command is requested, because that step reads the session's connection info.
 */
namespace RtuAdmin.Framework.Protocols.SSH
{
    using System;
    using System.Linq;
    using System.Security.Cryptography;
    using System.Text;
    using App.Framework.ModelLayer;
    using App.Framework.Security;
    using App.Framework.Security.Policy;
    using global::Zalnemex.Utilities.Logging;
    using Renci.SshNet;

    public class SshNetSessionManager : ISshNetSessionManager
    {
        private readonly ICp30DeviceInfo _cp30DeviceInfo;
        private readonly IAuthenticationService _authenticationService;
        private readonly ILogger _logger;

        private string _username;
        private string _password;

        public SshNetSessionManager(ICp30DeviceInfo cp30DeviceInfo, IAuthenticationService authenticationService, ILogger logger)
        {
            _cp30DeviceInfo = cp30DeviceInfo;
            _authenticationService = authenticationService;
            _logger = logger.GetChild("SessionManager");
        }

        public bool IsSecured()
        {
            return _authenticationService.ProjectIsSecured;
        }

        public string GetCommandToSecure()
        {
            _logger.Debug("GetCommandToSecure() was called.");
            var command = "/usr/kingfisher/sbin/secure " + Username + " " + Password;
            return command;
        }

        public string GetCommandToSecureOrNoop()
        {
            // The secure command is only returned when the project is secured but the session is
            // using the device's own login. In every other case a bare newline is returned.
            if (IsSecured() && SessionHasTraditionalCredentials())
            {
                return GetCommandToSecure();
            }
            return "\n";
        }

        private bool SessionHasTraditionalCredentials()
        {
            // Single throws unless exactly one authentication method is present; CreateSshSession
            // always supplies one.
            return Session.ConnectionInfo.AuthenticationMethods.Single().Username == _cp30DeviceInfo.UserName;
        }

        public ISshNetSessionWrapper Session { get; private set; }

        public void SetSessionToMostLikely()
        {
            var authenticationMethod 
                = _authenticationService.ProjectIsSecured
                    ? GetSecuredAuthenticationMethod()
                    : GetTraditionalAuthenticationMethod();
            // Each call replaces Session with a new wrapper; objects holding the previous wrapper
            // keep it.
            CreateSshSession(authenticationMethod);
        }

        public void SetSessionToUnsecured()
        {
            var authenticationMethod = GetTraditionalAuthenticationMethod();
            CreateSshSession(authenticationMethod);
        }

        private void CreateSshSession(PasswordAuthenticationMethod authenticationMethod)
        {
            // The connection logs in as the password method's user.
            var connectionInfo = new ConnectionInfo(_cp30DeviceInfo.IpAddress, authenticationMethod.Username, new[] { authenticationMethod })
            {
                // Two retry attempts and a five-minute timeout apply to the connection. The
                // command runner later overwrites Timeout while a command runs.
                RetryAttempts = 2,
                Timeout = TimeSpan.FromMinutes(5)
            };
            Session = new SshNetSessionWrapper(new SshSession(connectionInfo));
        }

        private PasswordAuthenticationMethod GetTraditionalAuthenticationMethod()
        {
            return new PasswordAuthenticationMethod(_cp30DeviceInfo.UserName, _cp30DeviceInfo.Password);
        }

        private PasswordAuthenticationMethod GetSecuredAuthenticationMethod()
        {
            return new PasswordAuthenticationMethod(Username, Password);
        }

        private string Username
        {
            get
            {
                // Whichever property is read first fills both fields, and they are then reused for
                // the life of the manager.
                if (_username == null)
                {
                    CalculateCredentials();
                }
                return _username;
            }
        }

        private string Password
        {
            get
            {
                if (_password == null)
                {
                    CalculateCredentials();
                }
                return _password;
            }
        }

        private void CalculateCredentials()
        {
            var policyId = _authenticationService.PolicyId;
            var key = policyId.ToString();
            
            // Applies PBKDF2 to the policy id text, salted with that text written twice, for 1000
            // iterations. The same policy id always gives the same credentials.
            var rfc2898DeriveBytes = new Rfc2898DeriveBytes(Encoding.UTF8.GetBytes(key), Encoding.UTF8.GetBytes(key + key), 1000);

            // Successive GetBytes calls continue the same derived stream, so the username comes
            // from the first 6 bytes and the password from the next 15.
            var user = GetDerivedBytesInBase64(rfc2898DeriveBytes, 6);
            // 6 bytes encode to exactly 8 Base64 characters with no padding. Mapping '/', '+' and
            // '=' to letters leaves only letters and digits.
            _username = user.Replace('/', 'm').Replace('+', 'f').Replace('=', 'b');

            // 15 bytes encode to 20 Base64 characters, again unpadded, and may contain '+' and
            // '/'.
            _password = GetDerivedBytesInBase64(rfc2898DeriveBytes, 15);
        }

        protected virtual string GetDerivedBytesInBase64(Rfc2898DeriveBytes rfc2898DeriveBytes, int countOfBytes)
        {
            var derivedKeyBytes = rfc2898DeriveBytes.GetBytes(countOfBytes);
            var base64DerivedBytes = Convert.ToBase64String(derivedKeyBytes);
            return base64DerivedBytes;
        }
    }
}
