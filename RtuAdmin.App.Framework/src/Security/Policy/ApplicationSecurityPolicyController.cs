/*
 * Merges a policy read from an XML source into the stored policies. Merge parses the source, which
 * must hold exactly one policy, and builds the list of targets the result is written to: the
 * source itself, an AES-encrypted local store and, only when the currently loaded policy has the
 * same id, the open project document. An XmlPolicyMergeService then combines these with the
 * current access control, reads the merged result and writes it back. The policy provider and
 * access control come from factories that are called at the moment they are needed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using RtuAdmin.App.Framework.Security.Persistence;
using RtuAdmin.App.Framework.Security.RBAC;
using RtuAdmin.App.Utilities;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.App.Framework.Security.Policy
{
    public class ApplicationSecurityPolicyController : ISecurityPolicyController
    {
        readonly IClock _clock;
        readonly Func<IPolicyProvider> _getAccessController;
        readonly Func<IAccessControl> _getCurrentAccessControl;
        readonly ILogger _logger;

        public ApplicationSecurityPolicyController(IClock clock, ILogger logger, Func<IPolicyProvider> getAccessController, Func<IAccessControl> getCurrentAccessControl)
        {
            _logger = logger;
            _getAccessController = getAccessController;
            _getCurrentAccessControl = getCurrentAccessControl;
            _clock = clock;
        }

        public void Merge(IXDocument xmlPolicyFileSource)
        {
            var policySourceXml = xmlPolicyFileSource.Read();
            // Single throws unless the source holds exactly one policy element, so a file with
            // zero or several policies stops the merge before anything is written.
            var policySectionXml = new PoliciesXml(policySourceXml, _clock, _logger);
            var newPolicyId = policySectionXml.Policies.Single().Id;

            // The same strategy instance is shared by the local store persistor and the merge
            // service, so both merge with identical rules.
            var mergeStrategy = new PolicyMergeStrategy(_clock, _logger);
            var persistors = new List<IXDocument>
            {
                xmlPolicyFileSource,
                new PolicyInLocalStorePersistence(mergeStrategy, new AesEncryption(), _logger)
            };

            // The current document is expected to have its policy directly under the root, unlike
            // the source, which is parsed as policies/policy.
            var currentPolicyDocument = GetCurrentPolicyDocument();
            if (new PolicyXml(currentPolicyDocument.Root.Element("policy"), _clock, _logger).Id.Equals(newPolicyId))
            {
                // Only a matching id also updates the open project document; a different policy
                // leaves the project untouched.
                persistors.Add(new OpenProjectPolicyDocument(currentPolicyDocument));
            }

            var policyMergeService = new XmlPolicyMergeService(
                mergeStrategy,
                _getCurrentAccessControl(),
                new ChangeBroadcaster<IPolicyMergeService>(),
                persistors.ToArray());

            // Reads the merged policy from every persistor and writes it back through the same
            // service in one step.
            policyMergeService.Write(policyMergeService.Read());
        }

        public XDocument GetCurrentPolicyDocument()
        {
            // Calls the factory on each request, so it always reflects the provider current at
            // that moment.
            return _getAccessController().GetPolicyDocument();
        }
    }
}
