/*
 * Fills the entity factory contract for SeFta models but never returns one: both Create overloads
 * end in InvalidOperationException, the parameterless one after passing a new EntityToken to the
 * token overload.
 */
using RtuAdmin.App.Framework.DataLayer;
using RtuAdmin.App.Framework.DataLayer.AccessDb.Repositories;
using RtuAdmin.App.Framework.LegacyInterop;
using RtuAdmin.App.Framework.ModelLayer.Models;
using RtuAdmin.App.Framework.ModelLayer.Repositories;
using RtuAdmin.App.Framework.Subscriptions;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.App.Framework.ModelLayer.Factories
{
    public sealed class SeFtaModelFactory : IEntityFactory<ISeFtaModel>
    {
        readonly IEntityRepositories _entityRepositories;
        readonly ILogger _logger;
        readonly IModelRepositories _modelRepositories;
        readonly ISubscriptionService _subscriptionService;

        public SeFtaModelFactory(IEntityRepositories entityRepositories, IModelRepositories modelRepositories,
            ISubscriptionService subscriptionService, ILogger logger)
        {
            _entityRepositories = entityRepositories;
            _modelRepositories = modelRepositories;
            _subscriptionService = subscriptionService;
            _logger = logger;
        }

        public ISeFtaModel Create(object param = null)
        {
            return Create(new EntityToken(), null);
        }

        public ISeFtaModel Create(EntityToken token, object param = null)
        {
            // Thrown for every token and param, so code that resolves this factory cannot get a
            // model from it.
            throw new System.InvalidOperationException();
        }
    }
}
