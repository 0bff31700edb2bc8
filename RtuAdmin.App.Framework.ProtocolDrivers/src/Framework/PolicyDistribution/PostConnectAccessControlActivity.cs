/*
 * Decides, after a connection to an RTU, whether the current user may go on, based on the security
 * policy stored on the unit. Begin reads and decrypts the RTU's policy file and then takes one of
 * three paths. When the policy is unsecured or matches the app's active policy, it checks the
 * signed-in user's permission. When the app holds a different non-default policy, it fails. When
 * the app runs as the default user, it shows an authentication dialog built from the RTU's own
 * policy. Begin finishes synchronously: it stores the outcome in _result and reports any failure
 * or cancellation before notifying the listener, and End returns that stored outcome.
 */
using System;
using System.Linq;
using IxvoRio.NWorkflow;
using Zalnemex.Utilities.Logging;
using RtuAdmin.App.Framework.Controllers;
using RtuAdmin.App.Framework.DataChannels;
using RtuAdmin.App.Framework.DataChannels.Workflows;
using RtuAdmin.App.Framework.Files;
using RtuAdmin.App.Framework.Models;
using RtuAdmin.App.Framework.ModelLayer.Repositories.Security;
using RtuAdmin.App.Framework.Security;
using RtuAdmin.App.Framework.Security.RBAC;
using RtuAdmin.App.Framework.Security.Policy;
using RtuAdmin.App.Framework.Security.Persistence;
using RtuAdmin.App.Utilities;
using RtuAdmin.Users.Controllers;
using RtuAdmin.Users.ViewModels;


namespace RtuAdmin.App.Framework.ProtocolDrivers.Framework.PolicyDistribution
{
    public class PostConnectAccessControlActivity : IPostconnectActivity
    {
        private readonly IAccessControllerFactory _accessControllerFactory;
        private readonly IAuthenticationService _authentication;
        private readonly IClock _clock;
        private readonly ILogger _logger;
        private readonly INavigationController _navigationController;
        private readonly IOwningWindow _parent;
        private readonly IWorkflowReportListener _reportListener;
        private readonly PermissionID _requiredPermission;
        private readonly RtuConfigurationData _rtuConfigurationData;
        private IActivityListener<Outcome> _listener;
        /// <summary>
        /// Set by exactly one branch of Begin and read by End, so calling End before Begin returns
        /// the default value.
        /// </summary>
        private Outcome _result;


        public PostConnectAccessControlActivity(IWorkflowReportListener reportListener, PermissionID requiredPermission, RtuConfigurationData rtuConfigurationData, IAuthenticationService authentication,
            IOwningWindow parent, IAccessControllerFactory accessControllerFactory, IClock clock, INavigationController navigationController, ILogger logger)
        {
            _reportListener = reportListener;
            _requiredPermission = requiredPermission;
            _rtuConfigurationData = rtuConfigurationData;
            _authentication = authentication;
            _parent = parent;
            _accessControllerFactory = accessControllerFactory;
            _clock = clock;
            _navigationController = navigationController;
            // Logging goes through a child logger named "PostConn.AccessControl", wrapped in
            // DebugOnlyLogger.
            _logger = new DebugOnlyLogger(logger.GetChild("PostConn.AccessControl"));

            SyncRoot = new object();
        }


        /// <summary>
        /// Left empty because Begin runs to completion on the caller's thread before it returns.
        /// </summary>
        public void Cancel()
        {
        }


        public void OnEvent(object @value)
        {
        }


        public object SyncRoot { get; private set; }


        public Outcome End()
        {
            return _result;
        }


        public void Begin(IActivityListener<Outcome> listener)
        {
            // Kept so that OnCompleted can be raised once the decision has been made.
            _listener = listener;
            var rtuPolicyXmlFileSource = new EncryptedRtuPolicyXmlFileSource(_rtuConfigurationData.PolicyCipherFile, _logger);
            var rtuPolicy = new PoliciesXml(rtuPolicyXmlFileSource.Read(), _clock, _logger).Policies;
            // Single throws unless the file yields exactly one policy, so an RTU with zero or
            // several policies makes Begin throw before the listener is notified.
            PolicyXml rtuPolicyXml = rtuPolicy.Single();
            PolicyId rtuPolicyId = rtuPolicyXml.Id;

            // An unsecured RTU, or one already on the app's policy, only needs the signed-in
            // user's permission checked.
            if (rtuPolicyId.IsUnsecuredProject || rtuPolicyId.Equals(_authentication.PolicyId))
            {
                CheckCurrentUserHasPermission();
            }
            else if (!_authentication.PolicyId.IsDefaultUser)
            {
                // The app is bound to a different, non-default policy, so this project may not
                // access the unit.
                _result = (Outcome) TransactionOutcome.Failed;
                _reportListener.Report(new WorkflowReport()
                    {
                        Message = "~The RTU is secured by another project.",
                        Outcome = (Outcome) TransactionOutcome.Failed
                    });
            }
            else
            {
                // The app runs as the default user, so the user authenticates against the RTU's
                // own policy instead.
                LoadPolicyAndAuthenticate(rtuPolicyXmlFileSource);
            }

            // Reached on every path that does not throw, always after _result has been set.
            _listener.OnCompleted(this);
        }


        /// <summary>
        /// Needs no channel-specific setup, so it always accepts the context.
        /// </summary>
        Outcome IPostconnectActivity.SetContext(IDataChannel dataChannel)
        {
            return (Outcome) TransactionOutcome.Succeeded;
        }


        string IPostconnectActivity.Name => "PostConnAccess";


        /// <summary>
        /// Builds an access control from the RTU policy source and shows a modal authentication
        /// view for the required permission.
        /// </summary>
        private void LoadPolicyAndAuthenticate(IXDocument rtuPolicyXmlFileSource)
        {
            IAccessControl accessControl = _accessControllerFactory.Create(rtuPolicyXmlFileSource);

            var authenticateViewModel = new AuthenticateViewModel(accessControl, _parent, _navigationController, _requiredPermission);
            // Show returning false is treated as Cancelled rather than Failed, so dismissing the
            // dialog reports "Download cancelled." instead of a permission error.
            _result = authenticateViewModel.Show() ? (Outcome) TransactionOutcome.Succeeded : (Outcome) TransactionOutcome.Cancelled;
            if (_result == (Outcome) TransactionOutcome.Cancelled)
            {
                _reportListener.Report(new WorkflowReport()
                    {
                        Message = "~Download cancelled.",
                        Outcome = (Outcome) TransactionOutcome.Cancelled
                    });
            }
        }


        private void CheckCurrentUserHasPermission()
        {
            // On success nothing is reported; on failure _result becomes Failed and the missing
            // permission is reported.
            _result = _authentication.CurrentUser.HasPermission(_requiredPermission)
                          ? (Outcome) TransactionOutcome.Succeeded
                          : (Outcome) TransactionOutcome.Failed;
            if (_result == (Outcome) TransactionOutcome.Failed)
            {
                _reportListener.Report(new WorkflowReport()
                    {
                        Message = "~You do not have security permissions to complete this operation.",
                        Outcome = (Outcome) TransactionOutcome.Failed
                    });
            }
        }
    }

}
