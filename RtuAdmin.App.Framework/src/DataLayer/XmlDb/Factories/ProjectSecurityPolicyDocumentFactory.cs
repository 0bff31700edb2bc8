/*
 * Builds a security policy document that merges two sources: the project's encrypted XML file and
 * an AES-encrypted local store. One PolicyMergeStrategy, built from the clock and logger, is
 * shared by the local store persistence and by the XmlPolicyMergeService. That service receives
 * the two sources in that order, with null as its second argument.
 */
using RtuAdmin.App.Framework.DataLayer;
using RtuAdmin.App.Framework.Security;
using RtuAdmin.App.Framework.Security.Persistence;
using RtuAdmin.App.Framework.Security.Policy;
using RtuAdmin.App.Utilities;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.App.Framework.DataLayer.XmlDb.Factories
{
    public class ProjectSecurityPolicyDocumentFactory
    {
        private readonly IClock _clock;
        private readonly ILogger _logger;

        public ProjectSecurityPolicyDocumentFactory(IClock clock, ILogger logger)
        {
            _clock = clock;
            _logger = logger;
        }

        public IXDocument Create(EncryptedXmlFilePersistenceService projectPolicyPersistence)
        {
            var mergeStrategy = new PolicyMergeStrategy(_clock, _logger);
            var localPolicyPersistence = new PolicyInLocalStorePersistence(mergeStrategy, new AesEncryption(), _logger);

            return new XmlPolicyMergeService(mergeStrategy, null, new ChangeBroadcaster<IPolicyMergeService>(),
                new IXDocument[] {projectPolicyPersistence, localPolicyPersistence});
        }
    }
}
