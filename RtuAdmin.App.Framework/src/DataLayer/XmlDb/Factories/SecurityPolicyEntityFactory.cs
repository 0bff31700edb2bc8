/*
 * Creates security policy entities that all share the one policy document, subscription service,
 * clock and logger given to the constructor. The parameterless Create makes a new EntityToken and
 * defers to the token-based overload. That overload returns a fresh SecurityPolicyEntity on every
 * call, and both overloads ignore the param argument.
 */
using RtuAdmin.App.Framework.DataLayer.XmlDb.Entities;
using RtuAdmin.App.Framework.LegacyInterop;
using RtuAdmin.App.Framework.Security.Policy;
using RtuAdmin.App.Framework.Subscriptions;
using RtuAdmin.App.Utilities;
using Zalnemex.Utilities.Logging;


namespace RtuAdmin.App.Framework.DataLayer.XmlDb.Factories
{
    /// <summary>
    /// Factory to create SecurityPolicyEntities.
    /// </summary>
    public class SecurityPolicyEntityFactory : IEntityFactory<ISecurityPolicyEntity>
    {
        private readonly IClock _clock;
        private readonly ILogger _logger;
        /// <summary>
        /// Every entity this factory creates receives this same document instance.
        /// </summary>
        private readonly IXDocument _policyDocument;
        private readonly ISubscriptionService _subscriptionService;

        /// <summary>
        /// Constructor.
        /// </summary>
        public SecurityPolicyEntityFactory(IXDocument policyDocument, ISubscriptionService subscriptionService, IClock clock, ILogger logger)
        {
            _policyDocument = policyDocument;
            _subscriptionService = subscriptionService;
            _clock = clock;
            _logger = logger;
        }


        /// <summary>
        /// Creates a new SecurityPolicy object.
        /// </summary>
        public ISecurityPolicyEntity Create(object param = null)
        {
            return Create(new EntityToken());
        }

        /// <summary>
        /// Creates a new SecurityPolicy object.
        /// </summary>
        public ISecurityPolicyEntity Create(EntityToken token, object param = null)
        {
            // The argument order differs from this factory's constructor: document, subscription
            // service, token, clock, then logger.
            return new SecurityPolicyEntity(_policyDocument, _subscriptionService, token, _clock, _logger);
        }
    }
}
