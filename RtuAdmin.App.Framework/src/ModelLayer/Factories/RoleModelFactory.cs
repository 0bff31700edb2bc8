/*
 * Builds role models that all share the security policy, policy entity, subscription service,
 * clock and logger given to the constructor. Each call yields a new RoleModel. The
 * parameterless-token overload supplies a fresh EntityToken and hands off to the token overload.
 */
using RtuAdmin.App.Framework.DataLayer;
using RtuAdmin.App.Framework.DataLayer.XmlDb.Entities;
using RtuAdmin.App.Framework.LegacyInterop;
using RtuAdmin.App.Framework.ModelLayer.Models.Security;
using RtuAdmin.App.Framework.Subscriptions;
using RtuAdmin.App.Utilities;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.App.Framework.ModelLayer.Factories
{
    public class RoleModelFactory : IEntityFactory<IRoleModel>
    {
        private readonly IClock _clock;
        private readonly ILogger _logger;
        private readonly ISecurityPolicyModel _policy;
        private readonly ISecurityPolicyEntity _policyEntity;
        private readonly ISubscriptionService _subscriptionService;

        public RoleModelFactory(ISecurityPolicyModel policy, ISubscriptionService subscriptionService, ISecurityPolicyEntity policyEntity, IClock clock, ILogger logger)
        {
            _policy = policy;
            _subscriptionService = subscriptionService;
            _policyEntity = policyEntity;
            _clock = clock;
            _logger = logger;
        }

        public IRoleModel Create(object param = null)
        {
            return Create(new EntityToken(), param);
        }

        /// <summary>
        /// The param argument is ignored. Only the token differs between the models this factory
        /// returns.
        /// </summary>
        public IRoleModel Create(EntityToken token, object param = null)
        {
            return new RoleModel(_policyEntity, _policy, _subscriptionService, token, _clock, _logger);
        }
    }
}
