/*
 * Builds EntityParameter<PortEntity> objects wired to the subscription service and logger given at
 * construction, plus the Ports and PortParams repositories taken from the repository aggregate.
 * The parameterless Create makes a new EntityToken and hands it to the token-based overload, so
 * every instance is built along the same path. The optional param argument never affects the
 * result.
 */
using RtuAdmin.App.Framework.DataLayer.AccessDb.Entities;
using RtuAdmin.App.Framework.DataLayer.AccessDb.Repositories;
using RtuAdmin.App.Framework.LegacyInterop;
using RtuAdmin.App.Framework.Subscriptions;
using Zalnemex.Utilities.Logging;


namespace RtuAdmin.App.Framework.DataLayer.AccessDb.Factories
{
    /// <summary>
    /// Factory to create PortParam entities.
    /// </summary>
    public class PortParamEntityFactory : IEntityFactory<EntityParameter<PortEntity>>
    {
        private readonly ILogger _logger;
        private readonly IEntityRepositories _repositories;
        private readonly ISubscriptionService _subscriptionService;


        /// <summary>
        /// Constructor.
        /// </summary>
        public PortParamEntityFactory(ISubscriptionService subscriptionService, IEntityRepositories repositories, ILogger logger)
        {
            _subscriptionService = subscriptionService;
            _repositories = repositories;
            _logger = logger;
        }


        /// <summary>
        /// Creates a new EntityParameter<PortEntity> object.
        /// </summary>
        public EntityParameter<PortEntity> Create(object param = null)
        {
            // With no token supplied, a newly constructed EntityToken is used, and param is not
            // passed on.
            return Create(new EntityToken());
        }

        /// <summary>
        /// Creates a new EntityParameter<PortEntity> object.
        /// </summary>
        public EntityParameter<PortEntity> Create(EntityToken token, object param = null)
        {
            // Only the Ports and PortParams repositories are handed over, read from the aggregate
            // at each call rather than held in fields.
            return new EntityParameter<PortEntity>(_subscriptionService, token, _repositories.Ports, _repositories.PortParams, _logger);
        }
    }
}
