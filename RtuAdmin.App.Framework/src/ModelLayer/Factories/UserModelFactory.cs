/*
 * Builds user models that all share one security policy model, its user collection and the policy
 * entity handed to the constructor. Each created model receives a token, the subscription service,
 * clock and logger; the overload without a token creates a fresh EntityToken and delegates to the
 * token overload.
 */
namespace RtuAdmin.App.Framework.ModelLayer.Factories
{
    using global::Zalnemex.Utilities.Logging;
    using RtuAdmin.App.Framework.DataLayer;
    using RtuAdmin.App.Framework.DataLayer.XmlDb.Entities;
    using RtuAdmin.App.Framework.LegacyInterop;
    using RtuAdmin.App.Framework.ModelLayer.Models.Security;
    using RtuAdmin.App.Framework.Subscriptions;
    using RtuAdmin.App.Utilities;

    public class UserModelFactory : IEntityFactory<IUserModel>
    {
        private readonly IClock _clock;
        private readonly ILogger _logger;
        private readonly ISecurityPolicyModel _policy;
        private readonly ISecurityPolicyEntity _policyEntity;
        private readonly ISubscriptionService _subscriptionService;

        public UserModelFactory(ISecurityPolicyModel policy,
                                ISubscriptionService subscriptionService,
                                ISecurityPolicyEntity policyEntity,
                                IClock clock,
                                ILogger logger)
        {
            _policy = policy;
            _subscriptionService = subscriptionService;
            _policyEntity = policyEntity;
            _logger = logger;
            _clock = clock;
        }

        public IUserModel Create(object param = null)
        {
            return Create(new EntityToken(), null);
        }

        public IUserModel Create(EntityToken token, object param = null)
        {
            // Every model receives the same policy entity, policy model and the policy's Users
            // collection, so users built here all attach to that one policy.
            return new UserModel(_policyEntity, _policy, _subscriptionService, token, _policy.Users, _clock, _logger);
        }
    }
}
