/*
 * Reads the machine name, operating system version, user domain and user name for a service
 * report. Each property falls back to the text "n/a" when the runtime throws while reading its
 * value. The ILogger from the constructor records those failures.
 */
using System;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.App.Framework.DotNetInterop
{
    public class EnvironmentInterop : IEnvironment
    {
        private readonly ILogger _logger;

        public EnvironmentInterop(ILogger logger)
        {
            _logger = logger;
        }

        public string MachineName
        {
            get
            {
                try
                {
                    return Environment.MachineName;
                }
                catch (Exception e)
                {
                    // Any exception is logged as a warning and turned into "n/a", so a failed
                    // lookup never stops the report from being built; the same pattern repeats in
                    // the other three properties.
                    _logger.WarnException("Exception thown while reading machine name for service report. Not critical.", e);
                    return "n/a";
                }
            }
        }

        public string OperatingSystem
        {
            get
            {
                try
                {
                    return Environment.OSVersion.ToString();
                }
                catch (Exception e)
                {
                    _logger.WarnException("Exception thown while reading OS for service report. Not critical.", e);
                    return "n/a";
                }
            }
        }

        public string UserDomainName
        {
            get
            {
                try
                {
                    return Environment.UserDomainName;
                }
                catch (Exception e)
                {
                    _logger.WarnException("Exception thown while reading domain name for service report. Not critical.", e);
                    return "n/a";
                }
            }
        }

        public string UserName
        {
            get
            {
                try
                {
                    return Environment.UserName;
                }
                catch (Exception e)
                {
                    _logger.WarnException("Exception thown while reading user name for service report. Not critical.", e);
                    return "n/a";
                }
            }
        }
    }
}
