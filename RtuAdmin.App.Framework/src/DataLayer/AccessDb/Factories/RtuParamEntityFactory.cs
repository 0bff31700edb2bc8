/*
 * Builds RTU parameter entities, each wired to the subscription service, the Rtus and RtuParams
 * repositories and the given logger. The parameterless form gives the entity a fresh EntityToken,
 * while the other form keeps the caller's token; neither form uses param.
 */
using RtuAdmin.App.Framework.DataLayer.AccessDb.Entities;
using RtuAdmin.App.Framework.DataLayer.AccessDb.Repositories;
using RtuAdmin.App.Framework.LegacyInterop;
using RtuAdmin.App.Framework.Subscriptions;
using RtuAdmin.App.Framework.ModelLayer.Repositories;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.App.Framework.DataLayer.AccessDb.Factories
{
    public class RtuParamEntityFactory : IEntityFactory<EntityParameter<RtuEntity>>
    {
        private readonly ILogger _logger;
        private readonly IEntityRepositories _repositories;
        private readonly ISubscriptionService _subscriptionService;

        public RtuParamEntityFactory(ISubscriptionService subscriptionService, IEntityRepositories repositories, ILogger logger)
        {
            _subscriptionService = subscriptionService;
            _repositories = repositories;
            _logger = logger;
        }

        public EntityParameter<RtuEntity> Create(object param = null)
        {
            return Create(new EntityToken(), null);
        }

        /// <summary>
        /// Repositories call this overload to create an entity under a known token, for example a
        /// placeholder for a token they have not seen yet.
        /// </summary>
        public EntityParameter<RtuEntity> Create(EntityToken token, object param = null)
        {
            return new EntityParameter<RtuEntity>(_subscriptionService, token, _repositories.Rtus,
                _repositories.RtuParams, _logger);
        }
    }
}
