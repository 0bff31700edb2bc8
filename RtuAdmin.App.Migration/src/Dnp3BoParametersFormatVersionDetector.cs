using Zalnemex.Utilities.Logging;
using RtuAdmin.App.Utilities;

namespace RtuAdmin.App.Migration
{
    public class Dnp3BoParametersFormatVersionDetector
    {
        private readonly AppVersion _appVersion;
        private readonly ILogger _logger;

        public Dnp3BoParametersFormatVersionDetector(AppVersion appVersion, ILogger logger)
        {
            _appVersion = appVersion;
            _logger = logger;
        }

        public AppVersion GetVersion(string parametersString)
        {
            // if not overridden by the application version, then deduce it from the binary output parameter format
            if (!_appVersion.Equals(new AppVersion("3.10.1.25")))
                return _appVersion;
            var dnpBoParameters = new Dnp3BoParameters(parametersString);
            return dnpBoParameters.UseScoFormat ? new AppVersion(3, 8, 9) : new AppVersion(3, 8, 7);
        }
    }
}
