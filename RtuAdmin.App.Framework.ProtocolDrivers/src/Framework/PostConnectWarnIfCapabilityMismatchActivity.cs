/*
 * Compares the port types used by the project's RTU model with the option cards the connected RTU
 * reports. For each project port type the RTU does not list, it logs a warning and asks the user
 * whether to continue. Begin runs Execute through the owning window's dispatcher. Execute stores
 * the Outcome in _result and notifies the listener, and End then returns it. When the RTU gives no
 * capability data, the check is skipped with Success.
 */
namespace RtuAdmin.App.Framework.ProtocolDrivers.Framework
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using System.Windows.Forms;
    using DataChannels.Workflows;
    using ModelLayer;
    using ModelLayer.Models;
    using IxvoRio.NWorkflow;
    using global::Zalnemex.Utilities.Logging;
    using Utilities;

    public class PostConnectWarnIfCapabilityMismatchActivity : IPostconnectActivity
    {
        private readonly ILogger _logger;
        private readonly IOwningWindow _parent;
        private readonly IClock _clock;
        private readonly IRtuModel _rtu;
        private readonly IToolboxBranding _branding;
        private readonly RtuConfigurationData _rtuConfiguration;
        private Outcome _result;

        public PostConnectWarnIfCapabilityMismatchActivity(IToolboxBranding branding, IRtu rtu,
            RtuConfigurationData rtuConfiguration, IOwningWindow parent, IClock clock, ILogger logger)
        {
            // Only the model is kept; its port list is read when Execute runs.
            _rtu = rtu.Model;
            _branding = branding;
            _rtuConfiguration = rtuConfiguration;
            _parent = parent;
            _clock = clock;
            _logger = logger;
        }

        public void Cancel()
        {
        }

        public void OnEvent(object value)
        {
        }

        public object SyncRoot { get; private set; }

        public Outcome End()
        {
            return _result;
        }

        public void Begin(IActivityListener<Outcome> listener)
        {
            _parent.Dispatcher.Invoke(() => { Execute(listener); });
        }

        private void Execute(IActivityListener<Outcome> listener)
        {
            // Configuration deserializes the configuration file on every get (see
            // RtuConfigurationData), so it is read once into a local.
            var reportedCapabilities = _rtuConfiguration.Configuration.Capabilities;
            // No data folder, or an empty Available list, is taken as missing capability
            // information rather than as an RTU with no ports. Treating it as no ports would flag
            // every project port.
            if (!_rtuConfiguration.RtuHasDataFolder || reportedCapabilities.OptionCards.Available.Length == 0)
            {
                _logger.Debug("RTU has not supplied capability information. Capabilities check skipped.");
                // Preset here; on the comparison path it starts as Success and a message box answer
                // may change it.
                _result = Outcome.Success;
                listener.OnCompleted(this);
                return;
            }

            // There is one entry per project port, so a type used by two ports is checked twice.
            // Ports A, A, B against a reported list of only B give two prompts for A.
            var projectPortTypes = _rtu.Ports.Select(x => x.PortType).ToArray();
            _result = Outcome.Success;
            // Option card values are cast to RTUPortType, so the match relies on those numbers
            // equalling the enum values. The query is deferred and is evaluated again by each
            // Contains call.
            var reportedPortTypes = reportedCapabilities.OptionCards.Available.Select(x => (RTUPortType)x);

            foreach (var portType in projectPortTypes)
            {
                if (!reportedPortTypes.Contains(portType))
                {
                    var portTypeAsString = _branding.GetPort(portType);
                    _logger.Warn("Port {0} not listed in RTU's capability information.", portTypeAsString);
                    // Each prompt overwrites _result, so the last answer decides. For example, No
                    // on the first missing port and Yes on the second gives Success.
                    WarnPortTypeMayNotBeSupported(portTypeAsString);
                }
            }

            listener.OnCompleted(this);
        }

        [ExcludeFromCodeCoverage]
        private void WarnPortTypeMayNotBeSupported(string portType)
        {
            try
            {
                var message = string.Format(
                    "Your project uses an {0} port. The RTU does not list this type of port in its supported ports list. You may need to upgrade the firmware.\r\n\r\nContinue?",
                    portType);
                var result = MessageBox.Show(_parent, message, "Configuration may not be compatible", MessageBoxButtons.YesNo,
                    MessageBoxIcon.Warning);
                if (result == DialogResult.Yes)
                {
                    _result = Outcome.Success;
                }
                else
                {
                    _result = Outcome.Warning;
                }
            }
            catch (Exception exception)
            {
                // If the dialog throws, _result keeps its earlier value: Success, unless an
                // earlier prompt set Warning.
                _logger.WarnException("Exception when warning user of possible incompatibility.", exception);
            }
        }

        public Outcome SetContext(DataChannels.IDataChannel dataChannel)
        {
            return Outcome.Success;
        }

        public string Name => "CheckRtuConfigCapability";
    }
}
