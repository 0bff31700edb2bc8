/*
 * Reconciles the security policy on a just-connected RTU with the app's policy controller. Begin
 * reads the RTU's encrypted policy file and acts on what it finds. An empty file is filled with
 * the controller's current policy document, a valid file is merged into the controller, and an
 * invalid file fails with a request for a factory reset. Any exception on this path is logged and
 * reported as a failure, so the listener is notified in every case and End returns the stored
 * outcome.
 */
using System;
using IxvoRio.NWorkflow;
using Zalnemex.Utilities.Logging;
using RtuAdmin.App.Framework.DataChannels;
using RtuAdmin.App.Framework.DataChannels.Workflows;
using RtuAdmin.App.Framework.Files;
using RtuAdmin.App.Framework.Models;
using RtuAdmin.App.Framework.Security;
using RtuAdmin.App.Framework.Security.RBAC;
using RtuAdmin.App.Framework.Security.Policy;
using RtuAdmin.App.Framework.Security.Persistence;


namespace RtuAdmin.App.Framework.ProtocolDrivers.Framework.PolicyDistribution
{
    public class PostConnectRtuPolicyMergeActivity : IPostconnectActivity
    {
        private readonly ILogger _logger;
        private readonly ISecurityPolicyController _policyController;
        private readonly RtuConfigurationData _rtuConfigurationData;
        private readonly IWorkflowReportListener _reportListener;
        private IActivityListener<Outcome> _listener;
        private Outcome _result;


        public PostConnectRtuPolicyMergeActivity(ISecurityPolicyController policyController, RtuConfigurationData rtuConfigurationData,
            IFile rtuPolicyCipherFile, IWorkflowReportListener reportListener, ILogger logger)
        {
            _policyController = policyController;
            _rtuConfigurationData = rtuConfigurationData;
            _reportListener = reportListener;
            // Logging goes through a child logger named "PostConn.PolicyMerge", wrapped in
            // DebugOnlyLogger.
            _logger = new DebugOnlyLogger(logger.GetChild("PostConn.PolicyMerge"));

            SyncRoot = new object();
        }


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
            _logger.Trace("Merging");
            _listener = listener;
            // Starts as Succeeded, and only the corrupt-file branch and the catch block change it.
            _result = (Outcome) TransactionOutcome.Succeeded;
            try
            {
                var rtuPolicyXmlFileSource = new EncryptedRtuPolicyXmlFileSource(_rtuConfigurationData.PolicyCipherFile, _logger);
                // A zero-length cipher file is written with the controller's current policy
                // document instead of being merged.
                if (_rtuConfigurationData.PolicyCipherFile.Length > 0)
                {
                    // Validity is checked first, so an unreadable file is reported and never
                    // passed to Merge.
                    if (rtuPolicyXmlFileSource.IsValid())
                    {
                        _policyController.Merge(rtuPolicyXmlFileSource);
                    }
                    else
                    {
                        _reportListener.Report(new WorkflowReport()
                            {
                                Message = "~The RTU has corrupt files and requires a factory reset.",
                                Outcome = (Outcome) TransactionOutcome.Failed
                            });
                        _result = (Outcome) TransactionOutcome.Failed;
                    }
                }
                else
                {
                    rtuPolicyXmlFileSource.Write(_policyController.GetCurrentPolicyDocument());
                }
            }
            catch (Exception ex)
            {
                // Failures in reading, validating, merging or writing all end here and are
                // reported with the same message.
                _logger.ErrorException("Exception merging RTU security policy.", ex);
                _reportListener.Report(new WorkflowReport()
                    {
                        Message = "~Unable to access the RTU's security policy.",
                        Outcome = (Outcome) TransactionOutcome.Failed
                    });
                _result = (Outcome) TransactionOutcome.Failed;
            }

            // Placed outside the try block, so the listener is notified even after an exception.
            _listener.OnCompleted(this);
        }


        /// <summary>
        /// Needs no channel-specific setup, so it always accepts the context.
        /// </summary>
        Outcome IPostconnectActivity.SetContext(IDataChannel dataChannel)
        {
            return (Outcome) TransactionOutcome.Succeeded;
        }


        string IPostconnectActivity.Name => "PostConnMerge";
    }

}
