/*
 * Creates server entities with a given or new token and an id that is taken from the param or
 * newly generated, passing in the subscription service, the RTU repository and the logger.
 */
using System;
using RtuAdmin.App.Framework.DataLayer.AccessDb.Repositories;
using RtuAdmin.App.Framework.DataLayer.BinaryDb.Entities;
using RtuAdmin.App.Framework.Exceptions;
using RtuAdmin.App.Framework.LegacyInterop;
using RtuAdmin.App.Framework.Subscriptions;
using ILogger = Zalnemex.Utilities.Logging.ILogger;

namespace RtuAdmin.App.Framework.DataLayer.BinaryDb.Factories
{
    public class SeFtaEntityFactory : IEntityFactory<SeFtaServerEntity>
    {
        private readonly ILogger _logger;
        private readonly IEntityRepositories _repositories;
        private readonly ISubscriptionService _subscriptionService;

        public SeFtaEntityFactory(ISubscriptionService subscriptionService, IEntityRepositories repositories, ILogger logger)
        {
            _subscriptionService = subscriptionService;
            _repositories = repositories;
            _logger = logger;
        }

        public SeFtaServerEntity Create(object param = null)
        {
            return Create(new EntityToken(), param);
        }

        public SeFtaServerEntity Create(EntityToken token, object param = null)
        {
            // A non-null param must be a boxed Guid, otherwise the cast throws; an empty Guid
            // throws RtuAdminException, so every created entity has a non-empty id.
            var id = param != null ? (Guid)param : Guid.NewGuid();
            if (id.Equals(Guid.Empty))
            {
                throw new RtuAdminException();
            }
            return new SeFtaServerEntity(id, _subscriptionService, _repositories.Rtus, token, _logger);
        }
    }
}
