/*
 * Creates security policy models that all wrap the one entity given to the constructor, together
 * with the shared subscription service, logger and clock. Create without a token supplies a new
 * EntityToken, and both overloads ignore param.
 */
using RtuAdmin.App.Framework.DataLayer;
using RtuAdmin.App.Framework.DataLayer.XmlDb.Entities;
using RtuAdmin.App.Framework.LegacyInterop;
using RtuAdmin.App.Framework.ModelLayer.Models.Security;
using RtuAdmin.App.Framework.Subscriptions;
using Zalnemex.Utilities.Logging;
using RtuAdmin.App.Utilities;

namespace RtuAdmin.App.Framework.ModelLayer.Factories
{
    public class PolicyModelFactory : IEntityFactory<ISecurityPolicyModel>
    {
        readonly IClock _clock;
        readonly ISecurityPolicyEntity _entity;
        readonly ILogger _logger;
        readonly ISubscriptionService _subscriptionService;

        public PolicyModelFactory(ISubscriptionService subscriptionService, ISecurityPolicyEntity entity, IClock clock, ILogger logger)
        {
            _subscriptionService = subscriptionService;
            _entity = entity;
            _logger = logger;
            _clock = clock;
        }

        public ISecurityPolicyModel Create(object param = null)
        {
            return Create(new EntityToken(), null);
        }

        public ISecurityPolicyModel Create(EntityToken token, object param = null)
        {
            // Each call returns a separate model object, but all of them read and write the same
            // _entity instance.
            return new SecurityPolicyModel(_entity, _subscriptionService, token, _logger, _clock);
        }
    }
}
