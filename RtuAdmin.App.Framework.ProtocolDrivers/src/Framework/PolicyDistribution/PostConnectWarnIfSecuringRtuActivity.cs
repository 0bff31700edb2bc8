/*
 * Runs after connecting to an RTU and, when the selected project is secured, asks the user before
 * the RTU is secured by it, or warns that the RTU cannot be secured. Begin runs Execute through
 * the owning window's dispatcher. Execute picks a path from ProjectIsSecured and RtuHasDataFolder,
 * and each path stores an Outcome in _result. It then calls the listener's OnCompleted, and the
 * workflow collects the result through End. Success lets the connection carry on. Warning means
 * the user declined or an exception was logged while checking or writing the policy.
 */
namespace RtuAdmin.App.Framework.ProtocolDrivers.Framework.PolicyDistribution
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using System.Windows.Forms;
    using DataChannels.Workflows;
    using IxvoRio.NWorkflow;
    using global::Zalnemex.Utilities.Logging;
    using RtuAdmin.App.Framework.Security;
    using RtuAdmin.App.Framework.Security.Persistence;
    using RtuAdmin.App.Framework.Security.Policy;
    using Utilities;

    public class PostConnectWarnIfSecuringRtuActivity : IPostconnectActivity
    {
        private readonly ILogger _logger;
        private readonly IOwningWindow _parent;
        private readonly IClock _clock;
        private readonly RtuConfigurationData _rtuConfiguration;
        private readonly IAuthenticationService _authentication;
        private readonly ISecurityPolicyController _policyController;
        /// <summary>
        /// Every path through Execute that returns normally sets this before the listener is
        /// notified. Until then it holds the default Outcome value.
        /// </summary>
        private Outcome _result;

        public PostConnectWarnIfSecuringRtuActivity(RtuConfigurationData rtuConfiguration,
            IAuthenticationService authentication, ISecurityPolicyController policyController,
            IOwningWindow parent, IClock clock, ILogger logger)
        {
            _rtuConfiguration = rtuConfiguration;
            _authentication = authentication;
            _policyController = policyController;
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

        /// <summary>
        /// Returns only what Execute stored, so read it after the listener's OnCompleted has fired.
        /// </summary>
        public Outcome End()
        {
            return _result;
        }

        public void Begin(IActivityListener<Outcome> listener)
        {
            // The message boxes are parented to _parent, so the whole check runs through that
            // window's dispatcher.
            _parent.Dispatcher.Invoke(() => { Execute(listener); });
        }

        private void Execute(IActivityListener<Outcome> listener)
        {
            // An unsecured project needs no prompt. A secured one prompts either way, depending on
            // whether the RTU has a non-empty configuration file (see RtuConfigurationData).
            if (_authentication.ProjectIsSecured)
            {
                if (_rtuConfiguration.RtuHasDataFolder)
                {
                    WarnIfSecuringRtu();
                }
                else
                {
                    WarnRtuCannotBeSecured();
                }
            }
            else
            {
                _result = Outcome.Success;
            }
            // Reached only after one of the branches above has stored _result.
            listener.OnCompleted(this);
        }

        [ExcludeFromCodeCoverage]
        private void WarnIfSecuringRtu()
        {
            try
            {
                // If the RTU already holds a policy for a secured project, no dialog is shown and
                // the outcome is Success.
                if (!RtuIsSecured())
                {
                    var result = MessageBox.Show(_parent,
                        "Continue?\r\n\r\nIf you continue the RTU will be secured by the selected project. Once secured you will not be able to download configurations from other projects.",
                        "The RTU will be secured", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
                    if (result == DialogResult.Yes)
                    {
                        // The outcome is set only after the write. If the write throws, the exception
                        // is logged and the outcome is Warning.
                        var policies = _policyController.GetCurrentPolicyDocument();
                        // The current project's policy document goes through
                        // EncryptedRtuPolicyXmlFileSource into the RTU's PolicyCipherFile, the
                        // same file RtuIsSecured reads.
                        var rtuPersistence = new EncryptedRtuPolicyXmlFileSource(_rtuConfiguration.PolicyCipherFile, _logger);
                        rtuPersistence.Write(policies);

                        _result = Outcome.Success;
                    }
                    else
                    {
                        // Declining writes nothing to the RTU and reports Warning.
                        _result = Outcome.Warning;
                    }
                }
                else
                {
                    _result = Outcome.Success;
                }
            }
            catch (Exception exception)
            {
                // Also catches exceptions from GetCurrentPolicyDocument and from the dialog
                // itself, so none reach the workflow.
                _logger.WarnException("Exception checking if RTU is secured.", exception);
                _result = Outcome.Warning;
            }
        }

        /// <summary>
        /// Reports true only when the policy file is non-empty, passes IsValid, parses, and holds a
        /// policy for a secured project. Any exception is logged and yields false, so doubt leads
        /// to the user being prompted. Single() needs exactly one policy in the document: zero or
        /// two or more throw and so count as not secured.
        /// </summary>
        private bool RtuIsSecured()
        {
            var isSecured = false;
            try
            {
                // A zero-length policy file skips parsing and leaves isSecured false.
                if (_rtuConfiguration.PolicyCipherFile.Length > 0)
                {
                    var rtuPersistence = new EncryptedRtuPolicyXmlFileSource(_rtuConfiguration.PolicyCipherFile, _logger);
                    if (rtuPersistence.IsValid())
                    {
                        var source = rtuPersistence.Read();
                        var policyDoc = new PoliciesXml(source, _clock, _logger);
                        var policy = policyDoc.Policies.Single();
                        // A policy whose Id is flagged as the unsecured project counts as not
                        // secured, so the user is still asked.
                        isSecured = !policy.Id.IsUnsecuredProject;
                    }
                }
            }
            catch (Exception exception)
            {
                _logger.WarnException("Exception checking if RTU is secured.", exception);
            }
            return isSecured;
        }

        public Outcome SetContext(DataChannels.IDataChannel dataChannel)
        {
            return Outcome.Success;
        }

        public string Name => "CheckRtuCapability";

        [ExcludeFromCodeCoverage]
        private void WarnRtuCannotBeSecured()
        {
            var result = MessageBox.Show(_parent,
                "Continue?\r\n\r\nYou have a secured project selected but the RTU you are connecting to does not support security features. The RTU will not be secured.",
                "The RTU will not be secured", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
            // Yes gives Success even though the RTU stays unsecured; any other answer gives
            // Warning.
            _result =  result == DialogResult.Yes ? Outcome.Success : Outcome.Warning;
        }
    }
}
